/*
 * Compares the first two objects tagged ShownData. For each child of the first it looks up a
 * same-named child of the second and, when their world positions differ, appends the name, both
 * group names, both local poses and the distance to four text columns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Compare : MonoBehaviour
{
    public Text logText_Obj, logText_File, logText_xyr, logText_dist;
    public void CompareButton()
    {
        // Which two groups are compared depends on the order FindGameObjectsWithTag returns them
        // in; any groups beyond the first two are ignored.
        GameObject[] objs = GameObject.FindGameObjectsWithTag("ShownData");
        
        if(objs.Length > 1)
        {
            Debug.Log("Comparing [" + objs[0].name + "] and [" + objs[1].name + "]");
            foreach(Transform trans in objs[0].transform)
            {
                // Transform.Find with a plain name matches a direct child of the second group.
                Transform foundTrans = objs[1].transform.Find(trans.name);
                if(foundTrans != null)
                {
                    float dist_xyz = Vector3.Distance(trans.transform.position, foundTrans.transform.position);

                   // Exact comparison, so only children at exactly the same world position are
                   // left out.
                   if (dist_xyz != 0)
                   {
                        // Texts are appended to and never cleared, so each press adds rows below
                        // earlier ones.
                        logText_Obj.text = logText_Obj.text + trans.name + "\n";
                        logText_File.text = logText_File.text + objs[0].name + "\n" + objs[1].name + "\n";
                        // Each pose prints local z, then x, then the yaw angle, once for each
                        // group.
                        logText_xyr.text = logText_xyr.text + "(" + trans.localPosition.z.ToString("F3") + " , " + trans.localPosition.x.ToString("F3") + " ; " + trans.localRotation.eulerAngles.y.ToString("F3") + "°) \n" 
                            + "(" + foundTrans.localPosition.z.ToString("F3") + " , " + foundTrans.localPosition.x.ToString("F3") + " ; " + foundTrans.localRotation.eulerAngles.y.ToString("F3") + "°)\n";
                        logText_dist.text = logText_dist.text + dist_xyz.ToString("F3") + "\n";
                   }
                }
            }
        }
    }
}
