/*
 * Switches world gravity and an audio low-pass filter as the player passes through walls, and
 * handles a one-time portal jump. Physics.gravity is global, so the base value is put back when
 * this component is disabled.
 */
using UnityEngine;

public class LevelThreeScript : MonoBehaviour {

    [SerializeField] private GameObject rightWall, leftWall, backWall, frontWall;
    [SerializeField] private GameObject[] portals;
    [SerializeField] private AudioLowPassFilter lowPassFilter;
    private Vector3 spaceGravity, baseGravity;

    private void OnDisable() => Physics.gravity = baseGravity;
    /// <summary>
    /// Base gravity is set here, before Start, so OnDisable always has it to restore.
    /// </summary>
    private void OnEnable() => baseGravity = Vector3.up * -20f;
    /// <summary>
    /// The level starts in the weaker -10 "space" gravity.
    /// </summary>
    private void Start() => Physics.gravity = spaceGravity = Vector3.up * -10f;

    private void OnTriggerEnter(Collider other) {
        // Walls are matched by name. Front or right sets normal gravity with clear sound. Back or
        // left sets space gravity with muffled sound.
        if (other.name.Equals(frontWall.name) || other.name.Equals(rightWall.name)) {
            Physics.gravity = baseGravity;
            lowPassFilter.enabled = false;
        }
        if (other.name.Equals(backWall.name) || other.name.Equals(leftWall.name)) {
            Physics.gravity = spaceGravity;
            lowPassFilter.enabled = true;
        }
        if (other.gameObject == portals[0]) {
            // Zeroing the velocity stops the player's momentum from carrying through the teleport.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            frontWall.GetComponent<Renderer>().material.SetVector("_EmissionColor", Color.red);
            // The front and back walls become respawn walls, shown by their red emission.
            frontWall.tag = "RespawnTag";
            backWall.tag = "RespawnTag";
            backWall.GetComponent<Renderer>().material.SetVector("_EmissionColor", Color.red);
            // The player lands 3 units to the right of the exit portal.
            transform.position = portals[1].transform.position + Vector3.right * 3;
            // Subtracting a negative value adds 270 to the camera's x axis.
            CameraMovement.mouseAxis -= (Vector2.right * -270);
            print("cc");
            // Turning off every portal lets this jump happen only once.
            foreach (GameObject portal in portals)
                portal.SetActive(false);
        }
    }
}
