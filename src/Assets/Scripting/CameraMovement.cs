/*
 * Turns accumulated mouse input into first-person look. The body yaws around Y from mouseAxis.x,
 * and the child camera pitches from mouseAxis.y, clamped to ±90°. A static input handler adds each
 * mouse delta, scaled by the saved sensitivity, into the static mouseAxis. LateUpdate applies that
 * value after movement, and the camera also rolls by PlayerMovement.fpCamRot while both of its
 * wall-jump flags are true.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraMovement : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject fpCam;
    [SerializeField] private GameObject firstCheck;

    public static Vector2 mouseAxis;

    /// <summary>
    /// Static, so removing it and adding it again always refers to the same delegate instance.
    /// </summary>
    private static readonly System.Action<InputAction.CallbackContext> cameraControlHandler = context => mouseAxis += context.ReadValue<Vector2>() * SavingScript.playerSett.camSensitivity;

    private void OnEnable()
    {
        SavingScript.input.CameraMovement.Enable();
        ChangeSensitivity();
    }

    private void OnDisable()
    {
        DeleteSensitivity();
        SavingScript.input.CameraMovement.Disable();
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        transform.LookAt(firstCheck.transform);
        // Seeds yaw from the LookAt result, so the first LateUpdate keeps facing the first
        // checkpoint instead of snapping back to zero.
        mouseAxis.x = transform.rotation.eulerAngles.y;
    }
    public void Update()
    {
        fpCam.GetComponent<Camera>().fieldOfView = SavingScript.playerSett.fow;
    }

    private void LateUpdate()
    {
        FirstPerson();
    }

    private void FirstPerson()
    {
        mouseAxis.y = Mathf.Clamp(mouseAxis.y, -90f, 90f);

        fpCam.transform.localEulerAngles = new Vector3(mouseAxis.y, 0, PlayerMovement.wallJumpBool && PlayerMovement.wallJumpDelayBool ? PlayerMovement.fpCamRot : 0);
        transform.rotation = Quaternion.Euler(0, mouseAxis.x, 0);
    }

    public static void DeleteSensitivity()
    {
        SavingScript.input.CameraMovement.CameraControl.performed -= cameraControlHandler;
    }

    public static void ChangeSensitivity()
    {
        // Unsubscribing first keeps repeated calls from stacking the handler, which would multiply
        // every mouse delta.
        DeleteSensitivity();
        SavingScript.input.CameraMovement.CameraControl.performed += cameraControlHandler;
    }
}
