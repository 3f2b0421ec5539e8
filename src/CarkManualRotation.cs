/*
 * Spins a wheel by dragging: a press that raycasts onto an object with this object's name arms the
 * drag, each drag frame adds torque, and a fast enough spin at release goes to
 * uiController.CarkManualPlay.
 */
using UnityEngine;

public class CarkManualRotation : MonoBehaviour {

    public UIController uiController;
    bool isPressed;

    Vector3 delta;
    Vector3 lastPos;

    void Update () 
    {
        // A kinematic rigidbody, as CarkiFelek sets on its wheel during a spin, takes no input.
        if (rigidbody.isKinematic)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            lastPos = Input.mousePosition;
            RaycastHit hit;
            if (Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(lastPos), out hit))
            {
                isPressed = hit.collider.gameObject.name == this.gameObject.name;
            }
            else
            {
                isPressed = false;
            }
        }
        else if (isPressed && Input.GetMouseButton(0))
        {
            delta = Input.mousePosition - lastPos;
            lastPos = Input.mousePosition;

            Vector3 torq = Vector3.zero;

            // Upward drag on the right half and rightward drag on the bottom half both add +z, so
            // circling one way keeps adding spin.
            if (lastPos.x > Screen.width / 2f)
            {
                torq += Vector3.forward * delta.y;
            }
            else if (lastPos.x < Screen.width / 2f)
            {
                torq += Vector3.back * delta.y;
            }

            if (lastPos.y > Screen.height / 2f)
            {
                torq += Vector3.back * delta.x;
            }
            else if (lastPos.y < Screen.height / 2f)
            {
                torq += Vector3.forward * delta.x;
            }

            rigidbody.AddTorque(torq * 0.5f);
        }
        else if (Input.GetMouseButtonUp(0))
        {

            // Only spins faster than 2 around z, either direction, start the wheel.
            if (Mathf.Abs(rigidbody.angularVelocity.z) > 2.0f)
            {
                uiController.CarkManualPlay(rigidbody.angularVelocity.z);
            }
        }
    }
}
