/*
 * Drives a rigidbody player: grounded walking with a speed ramp, air control, jumps, wall running
 * and wall jumps, crouch and slide collider swaps, ledge climbing, and a spring-joint grapple
 * drawn with a line renderer. Input callbacks store the move axis and start or stop the grapple.
 * Update handles jumping, crouching, grapple highlighting, climbing and footstep audio, and
 * FixedUpdate applies velocity and caps horizontal speed at moveSpeed. Short Timer coroutines flip
 * flags that gate repeat jumps, wall running and vertical-velocity retention. The static wall-jump
 * flags and fpCamRot are read by CameraMovement to roll the camera.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMovement : MonoBehaviour
{
    [Header("Player")]
    [SerializeField] private GameObject player;

    [Header("AudioWalk")]
    [SerializeField] private AudioSource walkSource;
    [SerializeField] private AudioSource jumpSource;

    private Rigidbody playerRB;

    [Header("Basic Movement")]
    [SerializeField] private float normSpeed;
    [SerializeField] private float jumpForce;
    private Vector2 moveAxis;
    private float moveSpeed;
    private float normSpeedConst;
    /// <summary>
    /// While true, grounded movement keeps the rigidbody's vertical velocity; the ground check can
    /// still pass just after a jump, and without this the jump velocity would be overwritten.
    /// </summary>
    private bool yVelocityHelperBool;
    private bool lastFrameAirborne;
    /// <summary>
    /// Remembers a crouch release made under a low ceiling, so standing is retried every frame
    /// until there is headroom.
    /// </summary>
    private bool crouchHelper;
    /// <summary>
    /// True while airborne, moving fast and near a surface; combined with wallJumpDelayBool it
    /// enables wall running.
    /// </summary>
    public static bool wallJumpBool = false;
    public static bool wallJumpDelayBool = false;
    public static int fpCamRot;
    bool isWallrunning;
    /// <summary>
    /// Locked for 0.05 s after a ground jump so the same press cannot also count as a wall jump or
    /// another jump.
    /// </summary>
    bool hasJumped = false;
    bool isGrounded;

    [Header("Crouching / Sliding")]
    [SerializeField] private CapsuleCollider normalCollider;
    [SerializeField] private CapsuleCollider slidingCollider;
    [SerializeField] private CapsuleCollider crouchingCollider;
    [SerializeField] private CapsuleCollider normalWallCollider;
    private bool isCrouching;
    private float crouchSpeed;
    [SerializeField] private GameObject fpCam;

    /// <summary>
    /// Read in Awake, replaced by a new joint on each grapple and destroyed on release; DrawRope
    /// uses its presence as the "grappled" test.
    /// </summary>
    SpringJoint playerSP;
    LineRenderer playerLR;
    RaycastHit hit;
    bool isGrappled;
    GameObject lastGrappled;
    bool climbingBool;

    private void OnEnable()
    {
        SavingScript.input.Movement.Enable();
        SavingScript.input.Movement.Move.performed += MovePerformed;
        SavingScript.input.Movement.Move.canceled += MoveCanceled;
        SavingScript.input.Movement.ShootGrapling.performed += StartGrapple;
        SavingScript.input.Movement.ShootGrapling.canceled += StopGrapple;
    }

    private void OnDisable()
    {
        SavingScript.input.Movement.Move.performed -= MovePerformed;
        SavingScript.input.Movement.Move.canceled -= MoveCanceled;
        SavingScript.input.Movement.ShootGrapling.performed -= StartGrapple;
        SavingScript.input.Movement.ShootGrapling.canceled -= StopGrapple;
        SavingScript.input.Movement.Disable();
    }

    private void MovePerformed(InputAction.CallbackContext context)
    {
        moveAxis = context.ReadValue<Vector2>();
    }

    private void MoveCanceled(InputAction.CallbackContext _)
    {
        moveAxis = Vector2.zero;
    }

    private void Awake()
    {
        playerRB = player.GetComponent<Rigidbody>();
        playerSP = player.GetComponent<SpringJoint>();
        playerLR = player.GetComponent<LineRenderer>();
    }

    private void Start()
    {
        Time.timeScale = 1;
        moveSpeed = normSpeed;
        normSpeedConst = normSpeed;
        // For example, normSpeed 10 gives crouchSpeed 4; sliding needs speed above this and
        // crouching snaps to it.
        crouchSpeed = normSpeedConst * 0.4f;
        // Allows wall running from the start; Timer(1) clears it briefly after each wall jump.
        wallJumpDelayBool = true;
    }

    private void FixedUpdate()
    {
       Moving();
    }

    private void Update()
    {
        Jumping();
        Crouching();
        ChangeGrappledObjectColor();
        Climbing();
        // Footsteps play only when moving, grounded and gravity is not exactly -10, the value
        // RespawnScript sets at one checkpoint of level "3"; they stop as soon as the player is
        // still or airborne.
        if (playerRB.velocity != Vector3.zero && isGrounded && !walkSource.isPlaying && Physics.gravity.y != -10)
        {
            walkSource.Play();
        }
        else
        if (playerRB.velocity == Vector3.zero || !isGrounded)
        {
            walkSource.Stop();
        }
    }
    private void LateUpdate()
    {
       DrawRope();
    }

    private void Moving()
    {
        // Thin box, with half-extents 0.75 × 0.125 × 0.75, just below the pivot on the Environment
        // layer; touching ground also ends any climb.
        if (Physics.CheckBox(player.transform.position - (Vector3.up * 0.01f), new Vector3(0.75f, 0.125f, 0.75f), player.transform.rotation, LayerMask.GetMask("Environment")))
        {
            isGrounded = true;
            climbingBool = false;
        }
        else
        {
            isGrounded = false;
        }

        if (isGrounded && !isWallrunning)
        {
            Vector3 direction = transform.right * moveAxis.x + transform.forward * moveAxis.y;
            // On ground the velocity is replaced outright by input direction, so grounded motion
            // has no momentum; the speed cap at the end scales it.
            playerRB.velocity = yVelocityHelperBool ? direction + (Vector3.up * playerRB.velocity.y) : direction;
        }
        else
        if (!isWallrunning)
        {
            // In the air input only adds force, at 1/2.5 strength, cut to 30% while grappled so
            // the swing dominates.
            float airControl = isGrappled == true ? .3f : 1f;
            playerRB.AddForce((transform.right * (moveAxis.x /2.5f) + transform.forward * (moveAxis.y /2.5f))* airControl);
        }


        if (!isCrouching && isGrounded)
        {
            if (moveAxis.x != 0 || moveAxis.y != 0)
            {
                if (moveSpeed < normSpeedConst)
                {
                    // FixedUpdate's deltaTime is the fixed step, so with 0.02 s this adds 3 per
                    // step until capped at normSpeedConst.
                    moveSpeed += Time.deltaTime * 150;
                }
            }
            if (moveAxis.x == 0 && moveAxis.y == 0 && isGrounded)
            {
                // Releasing all input stops the ramp at zero, so grounded motion halts and must
                // accelerate again.
                moveSpeed = 0;
            }

            if (lastFrameAirborne && isGrounded)
            {
                moveSpeed = 6;
            }

            moveSpeed = moveSpeed > normSpeedConst ? normSpeedConst : moveSpeed;
            lastFrameAirborne = !isGrounded;
        }

        if (!isGrounded && !isCrouching)
        {
            // Airborne and not crouching always allows full speed, so jumps keep the normal cap
            // regardless of the ground ramp.
            moveSpeed = normSpeedConst;
        }

        var helperVelocity = playerRB.velocity.y;
        playerRB.velocity = Vector3.ClampMagnitude(playerRB.velocity - (Vector3.up * playerRB.velocity.y), moveSpeed);
        playerRB.velocity += Vector3.up * helperVelocity;
    }

    private void Jumping()
    {
        if (SavingScript.input.Movement.Jump.triggered && isGrounded && !hasJumped)
        {
            // Clearing y before adding jumpForce gives the same jump height whether the player was
            // rising or falling.
            playerRB.velocity -= Vector3.up * playerRB.velocity.y;
            playerRB.velocity += Vector3.up * jumpForce;
            isGrounded = false;
            StartCoroutine(Timer(2));
            StartCoroutine(Timer(3));
            if (Physics.gravity.y != -10)
            {
                jumpSource.Play();
            }
        }

        wallJumpBool = true;
        // The capsule has equal end points, so it is a sphere of radius 1.5 centred 1.5 above the
        // feet, ignoring layer 7. It also needs |vx| + |vz| > 8 and the player airborne;
        // non-short-circuit & evaluates every term.
        wallJumpBool &= Physics.CheckCapsule(player.transform.position + Vector3.up * 1.5f, player.transform.position + Vector3.up * 1.5f, 1.5f, ~(1 << 7)) & Mathf.Abs(playerRB.velocity.x) + Mathf.Abs(playerRB.velocity.z) > 8 & !isGrounded;
        if (wallJumpBool && wallJumpDelayBool)
        {
            Collider[] nearbyColliders = Physics.OverlapCapsule((player.transform.position + Vector3.up * 2f), player.transform.position + Vector3.up * 1.5f, 1.5f, ~(1 << 7));
            // The first overlapped collider is treated as the wall; it must be taller than 1.5 in
            // scale and not on layer 9.
            if (nearbyColliders[0].gameObject.transform.localScale.y > 1.5f && nearbyColliders[0].gameObject.layer != 9)
            {
                walkSource.Play();
                // Move input is disabled so the player cannot steer off the wall; the else
                // branches re-enable it.
                SavingScript.input.Movement.Move.Disable();
                isWallrunning = true;
                // Once vertical speed drops to 0.5 or below, gravity is switched off and y is
                // zeroed, so the run continues level instead of sliding down.
                playerRB.useGravity = !(playerRB.velocity.y <= .5f);
                playerRB.velocity = playerRB.velocity.y <= .5f ? playerRB.velocity - Vector3.up * playerRB.velocity.y : playerRB.velocity;
                // Aims from head height toward the wall collider's centre to get the surface
                // normal for the jump direction.
                Physics.Raycast(player.transform.position + Vector3.up * 1.5f, (nearbyColliders[0].transform.position - (player.transform.position + Vector3.up * 0.5f)), out RaycastHit wallHit);

                if (SavingScript.input.Movement.Jump.triggered && !hasJumped)
                {
                    if (Physics.gravity.y != -10)
                    {
                        jumpSource.Play();
                    }
                    playerRB.velocity -= Vector3.up * playerRB.velocity.y;
                    // The normal and up are weighted equally, so on a vertical wall the impulse
                    // points 45° outward and upward, with strength 1.4 × jumpForce.
                    playerRB.AddForce((wallHit.normal * 1.2f + Vector3.up * 1.2f).normalized * (jumpForce * 1.4f), ForceMode.Impulse);
                    // Blocks wall running for 0.5 s so the player can leave the wall instead of
                    // re-attaching immediately.
                    StartCoroutine(Timer(1));
                }
            }
            else
            {
                playerRB.useGravity = true;
                isWallrunning = false;
                SavingScript.input.Movement.Move.Enable();
            }
        }
        else
        {
            playerRB.useGravity = true;
            isWallrunning = false;
            SavingScript.input.Movement.Move.Enable();
        }
    }

    private void Crouching()
    {
        if (SavingScript.input.Movement.Crouch.IsPressed() && !isGrappled)
        {
            // Crouching while faster than crouchSpeed slides: the slide collider is used and
            // grounded speed drains 5 per second. The return skips the plain crouch and stand-up
            // checks this frame.
            if (playerRB.velocity.magnitude > crouchSpeed)
            {
                slidingCollider.enabled = true;
                normalCollider.enabled = false;
                normalWallCollider.enabled = false;
                fpCam.transform.localPosition = new Vector3(fpCam.transform.localPosition.x, 1.4f, fpCam.transform.localPosition.z);
                moveSpeed = isGrounded ? moveSpeed - Time.deltaTime * 5 : moveSpeed;
                isCrouching = true;
                return;
            }
        }
        // Only a press made at low speed enters a normal crouch, snapping moveSpeed to
        // crouchSpeed.
        if (SavingScript.input.Movement.Crouch.WasPerformedThisFrame() && !isGrappled)
        {
            crouchingCollider.enabled = true;
            normalCollider.enabled = false;
            normalWallCollider.enabled = false;
            moveSpeed = crouchSpeed;
            fpCam.transform.localPosition = new Vector3(fpCam.transform.localPosition.x, 1.4f, fpCam.transform.localPosition.z);
            isCrouching = true;
            return;
        }
        if (SavingScript.input.Movement.Crouch.WasReleasedThisFrame() || crouchHelper)
        {
            // Stands only if a thin box 2.3 above the feet finds nothing, so the player cannot
            // stand up into a ceiling.
            if (!Physics.CheckBox(player.transform.position + Vector3.up * 2.3f, new Vector3(0.5f, 0.05f, 0.5f), Quaternion.identity, ~(1 << 7)))
            {
                normalCollider.enabled = true;
                normalWallCollider.enabled = true;
                crouchingCollider.enabled = false;
                slidingCollider.enabled = false;
                fpCam.transform.localPosition = new Vector3(fpCam.transform.localPosition.x, 2.4f, fpCam.transform.localPosition.z);
                isCrouching = false;
                crouchHelper = false;
                return;
            }
        }
        if (isCrouching)
        {
            if (SavingScript.input.Movement.Crouch.WasReleasedThisFrame())
            {
                crouchHelper = true;
            }
        }
    }

    private void ChangeGrappledObjectColor()
    {
        // Looks 15 units along the camera on layer 8, the same ray StartGrapple uses, and tints
        // the target red. When the ray misses, the last target is set back to cyan.
        if (Physics.Raycast(fpCam.transform.position, fpCam.transform.forward, out RaycastHit cast, 15, 1 << 8))
        {
            lastGrappled = cast.collider.gameObject;
            lastGrappled.GetComponent<Renderer>().material.color = Color.red;
        }
        else if (lastGrappled != null)
        {
            lastGrappled.GetComponent<Renderer>().material.color = new Color(0, 1, 1);
        }
    }

    void StartGrapple(InputAction.CallbackContext context)
    {
        if (Physics.Raycast(fpCam.transform.position, fpCam.transform.forward, out hit, 15, 1 << 8))
        {
            // A fresh joint is added for each grapple; with no connected body, connectedAnchor is
            // a world-space point.
            playerSP = player.AddComponent<SpringJoint>();
            playerSP.autoConfigureConnectedAnchor = false;
            playerSP.connectedAnchor = hit.point;

            float distanceFromPoint = Vector3.Distance(transform.position, hit.point);
            // Maximum length starts at 80% of the current distance, so the spring pulls the player
            // in when attached.
            playerSP.maxDistance = distanceFromPoint * 0.8f;
            playerSP.spring = 4.5f;
            playerSP.damper = 7;
            playerSP.massScale = 4.5f;

            playerLR.positionCount = 2;

            isGrappled = true;
        }
    }
    void StopGrapple(InputAction.CallbackContext context)
    {
        playerLR.positionCount = 0;
        // Destroying the joint makes the Unity null check in DrawRope fail, which stops rope
        // updates.
        Destroy(playerSP);
        isGrappled = false;
    }
    void DrawRope()
    {
        if (!playerSP) return;

        playerLR.SetPosition(0, transform.position);
        playerLR.SetPosition(1, hit.point);

        playerLR.enabled = true;
    }


    private void Climbing()
    {
        try
        {
            // Box in front of the chest, ignoring layer 7. If it overlaps nothing, indexing [0]
            // throws and the empty catch skips to the climb update.
            Collider[] frontColliders = Physics.OverlapBox(player.transform.position + transform.forward + Vector3.up * 1.2f, new Vector3(0.25f, 1.1f, 0.5f), Quaternion.identity, ~(1 << 7));
            // A ledge needs something in front, nothing at head height (2.2 up, 1.5 forward),
            // airborne and not wall-running; jumping there starts the climb with velocity zeroed.
            if (!frontColliders[0].CompareTag("NotClimable") && !Physics.Raycast(new Ray(player.transform.position + Vector3.up * 2.2f, transform.forward), 1.5f) && !isGrounded && !wallJumpBool) {
                if (SavingScript.input.Movement.Jump.triggered && !climbingBool)
                {
                    climbingBool = true;
                    playerRB.velocity = Vector3.zero;
                }
            }

        }
        catch
        {
        }


        if (climbingBool)
        {
            if (Physics.CheckBox(player.transform.position + transform.forward + Vector3.up * 0.9f, new Vector3(0.25f, 1.6f, 0.5f), Quaternion.identity, ~(1 << 7)))
            {
                if (!Physics.Raycast(new Ray(player.transform.position + Vector3.up * 2.2f, transform.forward), 1.5f) && !isGrounded)
                {
                    // The target is recomputed 9 units up every frame, so this is a steady climb
                    // at moveSpeed per second, not a move to a fixed point.
                    player.transform.position = Vector3.MoveTowards(player.transform.position, player.transform.position + Vector3.up * 9, moveSpeed*Time.deltaTime);
                }
                else
                {
                    // The climb ends when the head ray hits something or the player is grounded,
                    // or below when nothing is in front.
                    climbingBool = false;
                }
            }
            else
            {
                climbingBool = false;
            }
        }


    }


    /// <summary>
    /// Each case clears or sets a flag, waits, then restores it: 1 pauses wall running for 0.5 s, 2
    /// keeps vertical velocity for 0.3 s, 3 locks jumping for 0.05 s.
    /// </summary>
    IEnumerator Timer(int i)
    {
        switch (i)
        {
            case 1:
                wallJumpDelayBool = false;
                yield return new WaitForSeconds(0.5f);
                wallJumpDelayBool = true;
                break;
            case 2:
                yVelocityHelperBool = true;
                yield return new WaitForSeconds(.3f);
                yVelocityHelperBool = false;
                break;
            case 3:
                hasJumped = true;
                yield return new WaitForSeconds(.05f);
                hasJumped = false;
                break;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name.Equals("FrontWall"))
        {
            // Unless crouching, Moving caps or resets moveSpeed at normSpeedConst on the next
            // physics step, so a higher value here lasts mainly through a crouch or slide.
            moveSpeed = 15f;
        }
        if (other.name.Equals("BackWall"))
        {
            moveSpeed = 9.75f;
        }
    }
}
