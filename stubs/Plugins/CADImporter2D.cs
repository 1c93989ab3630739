// Stand-in for the CADImporter2D plug-in: reads ASCII DXF (LINE, LWPOLYLINE, CIRCLE, ARC, TEXT) into GameObjects, or draws it into a PDF with PdfPig. DWG is not read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;
using UnityEngine;

namespace CADImporter2D
{
    public class DxfEntity
    {
        public string type, text = "";
        public List<(double x, double y)> points = new List<(double, double)>();
        public double x1, y1, size, angle0, angle1;
        public int flags;

        // The drawn outline (empty for TEXT): the polyline, or the circle or arc sampled at every 5.625 degrees.
        public List<(double x, double y)> Outline()
        {
            var p = points.Count > 0 ? points[0] : (0, 0);
            switch (type)
            {
                case "LINE": return new List<(double, double)> { p, (x1, y1) };
                case "LWPOLYLINE": return flags % 2 == 1 && points.Count > 2 ? points.Concat(new[] { p }).ToList() : points;
                case "CIRCLE": case "ARC":
                    double a0 = type == "ARC" ? angle0 : 0, a1 = type == "ARC" ? angle1 : 360, step = 5.625;
                    if (a1 <= a0) a1 += 360;
                    var angles = new List<double> { a0 };
                    for (double k = Math.Floor(a0 / step) + 1; k * step < a1; k++) angles.Add(k * step);
                    angles.Add(a1);
                    return angles.Select(a => (p.x + size * Math.Cos(a * Math.PI / 180), p.y + size * Math.Sin(a * Math.PI / 180))).ToList();
                default: return new List<(double, double)>();
            }
        }

        // Extents in drawing units; TEXT is its height by an estimated 0.6 height per character.
        public (double minX, double minY, double maxX, double maxY) Extents()
        {
            var pts = Outline();
            if (type == "TEXT" && points.Count > 0)
                pts = new List<(double, double)> { points[0], (points[0].x + TextWidth, points[0].y + size) };
            if (pts.Count == 0) return (0, 0, 0, 0);
            return (pts.Min(q => q.x), pts.Min(q => q.y), pts.Max(q => q.x), pts.Max(q => q.y));
        }

        public double TextWidth => 0.6 * size * text.Length;
    }

    public static class DxfReader
    {
        static readonly string[] Kinds = { "LINE", "LWPOLYLINE", "CIRCLE", "ARC", "TEXT" };

        // The ENTITIES of an ASCII DXF, or null (with a warning) for a DWG, a binary file or anything unreadable.
        public static List<DxfEntity> Read(string path)
        {
            if (!File.Exists(path)) { Debug.LogWarning("CAD file not found: " + path); return null; }
            var head = new byte[4096];
            int n;
            using (var f = File.OpenRead(path)) n = f.Read(head, 0, head.Length);
            if (Path.GetExtension(path).ToLowerInvariant() == ".dwg" || Encoding.ASCII.GetString(head, 0, Math.Min(n, 4)) == "AC10" || head.Take(n).Contains((byte)0))
            {
                Debug.LogWarning("DWG is not supported (binary CAD file); save it as ASCII DXF: " + path);
                return null;
            }
            var lines = File.ReadAllLines(path);
            var result = new List<DxfEntity>();
            DxfEntity e = null;
            string last0 = null;
            bool inEntities = false;
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                if (!int.TryParse(lines[i].Trim(), out int code)) { Debug.LogWarning("Not an ASCII DXF file: " + path); return null; }
                string v = lines[i + 1];
                double.TryParse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
                if (code == 0)
                {
                    last0 = v.Trim();
                    if (last0 == "ENDSEC") inEntities = false;
                    e = inEntities && Kinds.Contains(last0) ? new DxfEntity { type = last0 } : null;
                    if (e != null) result.Add(e);
                }
                else if (code == 2 && last0 == "SECTION") inEntities = v.Trim() == "ENTITIES";
                else if (e == null) continue;
                else if (code == 10) e.points.Add((d, 0));
                else if (code == 20 && e.points.Count > 0) e.points[e.points.Count - 1] = (e.points[e.points.Count - 1].x, d);
                else if (code == 11) e.x1 = d;
                else if (code == 21) e.y1 = d;
                else if (code == 40) e.size = d;
                else if (code == 50) e.angle0 = d;
                else if (code == 51) e.angle1 = d;
                else if (code == 70) e.flags = (int)d;
                else if (code == 1) e.text = v;
            }
            return result;
        }

        public static (double minX, double minY, double maxX, double maxY) Extents(IEnumerable<DxfEntity> entities)
        {
            var boxes = entities.Select(x => x.Extents()).ToList();
            if (boxes.Count == 0) return (0, 0, 0, 0);
            return (boxes.Min(b => b.minX), boxes.Min(b => b.minY), boxes.Max(b => b.maxX), boxes.Max(b => b.maxY));
        }
    }

    public static class CADImporter2DLoad
    {
        // Builds a root "CAD" with a child per entity whose MeshRenderer.localBounds are the entity's extents (z = 0).
        public static void LoadFile(string path)
        {
            var entities = DxfReader.Read(path);
            if (entities == null) return;
            var root = new GameObject("CAD");
            foreach (var e in entities)
            {
                var go = new GameObject(e.type);
                go.transform.SetParent(root.transform, false);
                var (x0, y0, x1, y1) = e.Extents();
                if (e.type == "TEXT")
                {
                    go.transform.localPosition = new Vector3((float)x0, (float)y0, 0);
                    go.AddComponent<TextMeshPro>().text = e.text;
                    var rt = (RectTransform)go.transform;
                    rt.pivot = Vector2.zero;
                    rt.sizeDelta = new Vector2((float)(x1 - x0), (float)(y1 - y0));
                    x1 -= x0; y1 -= y0; x0 = y0 = 0;
                }
                go.AddComponent<MeshRenderer>().localBounds = new Bounds(
                    new Vector3((float)((x0 + x1) / 2), (float)((y0 + y1) / 2), 0), new Vector3((float)(x1 - x0), (float)(y1 - y0), 0));
            }
        }

        // One page the size of the drawing's extents (1 unit = 1 point, at least 4 points), the outlines drawn as lines.
        public static void SaveToPdf(string dxfPath, string pdfPath)
        {
            var entities = DxfReader.Read(dxfPath);
            if (entities == null) { if (File.Exists(pdfPath)) File.Delete(pdfPath); return; }
            var (minX, minY, maxX, maxY) = DxfReader.Extents(entities);
            var builder = new PdfDocumentBuilder();
            var page = builder.AddPage(Math.Max(maxX - minX, 4), Math.Max(maxY - minY, 4));
            foreach (var e in entities)
            {
                var pts = e.Outline();
                for (int i = 0; i + 1 < pts.Count; i++)
                    page.DrawLine(new PdfPoint(pts[i].x - minX, pts[i].y - minY), new PdfPoint(pts[i + 1].x - minX, pts[i + 1].y - minY), 1);
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(pdfPath));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(pdfPath, builder.Build());
        }
    }
}
