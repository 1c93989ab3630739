// Stand-in for the Runtime OBJ exporter plug-in: writes a Wavefront OBJ with one box per active MeshRenderer's bounds.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class RuntimeExporterMono : MonoBehaviour
{
    public void Export3D(string name)
    {
        var sb = new StringBuilder("# exported boxes\n");
        int n = 0;
        string F(float v) => v.ToString("R", CultureInfo.InvariantCulture);
        foreach (var r in FindObjectsOfType<MeshRenderer>().Where(r => r.enabled))
        {
            Bounds b = r.bounds; Vector3 lo = b.min, hi = b.max;
            sb.Append("o ").Append(r.gameObject.name).Append('\n');
            for (int i = 0; i < 8; i++)
                sb.Append("v ").Append(F((i & 1) == 0 ? lo.x : hi.x)).Append(' ').Append(F((i & 2) == 0 ? lo.y : hi.y)).Append(' ').Append(F((i & 4) == 0 ? lo.z : hi.z)).Append('\n');
            foreach (var f in new[] { "1 3 4 2", "5 6 8 7", "1 2 6 5", "3 7 8 4", "1 5 7 3", "2 4 8 6" })
                sb.Append("f ").Append(string.Join(" ", f.Split(' ').Select(k => int.Parse(k) + n))).Append('\n');
            n += 8;
        }
        File.WriteAllText(DataPath() + name + ".obj", sb.ToString());
    }

    // Export.dataPath lives in the scripts' assembly, which references this one, so it is read by name.
    static string DataPath() =>
        AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Export")).FirstOrDefault(t => t != null)
            ?.GetField("dataPath", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string ?? "";
}
