using UnityEngine;

public class AutoRotation : MonoBehaviour
{
    bool isRotate = false;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (isRotate)
        {
            // Turns about the Y axis at 5 degrees per second while enabled.
            transform.Rotate(new Vector3(0f, 1f, 0f) * Time.deltaTime * 5f);

        }

        // Space toggles rotation; key-down polling in FixedUpdate can miss or repeat a press
        // depending on physics step timing.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isRotate = !isRotate;
        }
    }
}
