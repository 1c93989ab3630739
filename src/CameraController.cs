/*
 * Moves the camera along its own X and Z at moveSpeed units per second from the horizontal and
 * vertical axes, and sets its rotation each frame from yaw and pitch built up from mouse movement.
 */
using UnityEngine;


public class CameraController : MonoBehaviour
{
    public int moveSpeed = 3;
    public int rotSpeed = 1;
    private float yaw = 0f;
    private float pitch = 0f;
    void Update()
    {
        transform.Translate(moveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime, 0, moveSpeed * Input.GetAxis("Vertical") * Time.deltaTime);
        yaw += rotSpeed * Input.GetAxis("Mouse X");
        pitch -= rotSpeed * Input.GetAxis("Mouse Y");
        transform.eulerAngles = new Vector3(pitch, yaw, 0f);
    }
}
