/*
 * Switches between two cameras found by name: the 3D camera starts disabled, and each CameraToggle
 * enables one, disables the other and flips b2D to match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Valve.VR;



public class CameraSwitch : MonoBehaviour
{
    bool b2D = true;
    GameObject MainCam, cam3D;
    // Start is called before the first frame update
    void Start()
    {

        // GameObject.Find only returns active objects, so both cameras must be active when Start
        // runs; they are looked up only here.
        MainCam = GameObject.Find("Main Camera");
        cam3D = GameObject.Find("3D Camera");
        cam3D.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CameraToggle()
    {
        if (b2D)
        {
            cam3D.SetActive(true);
            MainCam.SetActive(false);
            b2D = false;
        }
        else
        {
            MainCam.SetActive(true);
            cam3D.SetActive(false);
            b2D = true;
        }
    }
}
