/*
 * Turns an object to match the main camera's rotation, either once at start or every frame. It can
 * also turn the object 180 degrees so its back faces the camera.
 */
using UnityEngine;

public class OrthographicBillboard : MonoBehaviour
{
  public bool Once = false;
  public bool BackFace = false;
  private Transform cameraTransform;

	private void Start ()
	{
	  cameraTransform = Camera.main.transform;
	  if (Once)
	  {
	    LookToCamera();
	  }
	}

  private void LookToCamera()
  {
    transform.rotation = cameraTransform.rotation;
    if (BackFace)
    {
      // The local-space turn flips the object about its own up axis after the camera rotation is
      // copied.
      transform.Rotate(0, 180, 0, Space.Self);  
    }
  }

	private void Update ()
	{
	  if (!Once)
	  {
	    LookToCamera();
	  }
	}
}
