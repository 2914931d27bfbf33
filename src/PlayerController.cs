/*
 * Reads one input device per frame and turns it into actions and a movement direction for the
 * Player on the same GameObject. Update runs only while the game has not ended: it picks one
 * mapping method by controllerIndex, which fires button actions on the spot and stores the stick
 * direction in moveDir. FixedUpdate then reads moveDir each physics step and either moves the
 * player and sets the run animation, or stops it. Indices 1 to 6 map to joysticks 1 to 6, while 7
 * and 8 map to keyboard keys with no pause key.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The inspector slider stops at 6, but Update also dispatches the values 7 and 8 to the
    /// keyboard mappings.
    /// </summary>
    [Range(1, 6)]
    public int controllerIndex = 1;
    public int playerIndex;

    /// <summary>
    /// Holds a direction of length one, or zero. The mapping methods write it in Update and
    /// FixedUpdate reads it. Its z is always 0, because it is only ever assigned Vector3.zero or a
    /// Vector2.
    /// </summary>
    Vector3 moveDir;
    Rigidbody rb;
    /// <summary>
    /// Receives every action and movement call. It is fetched from the same GameObject in Start.
    /// </summary>
    Player player;

    // Start is called before the first frame update
    void Start()
    {
        moveDir = Vector3.zero;
        rb = GetComponent<Rigidbody>();
        player = GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        // Each index gets its own if, but controllerIndex holds one value, so at most one mapping
        // runs per frame.
        if (GameManager.instance.isEnded == false)
        {
            if (controllerIndex == 1)
            {
                Contoller1KeyMapping();
            }

            if (controllerIndex == 2)
            {
                Contoller2KeyMapping();
            }

            if (controllerIndex == 3)
            {
                Contoller3KeyMapping();
            }

            if (controllerIndex == 4)
            {
                Contoller4KeyMapping();
            }

            if (controllerIndex == 5)
            {
                Contoller5KeyMapping();
            }
            if (controllerIndex == 6)
            {
                Contoller6KeyMapping();
            }
            if (controllerIndex == 7)
            {
                Contoller7KeyMapping();
            }
            if (controllerIndex == 8)
            {
                Contoller8KeyMapping();
            }
        }
    }

    /// <summary>
    /// Movement is applied here at the physics rate, using the direction Update stored most
    /// recently.
    /// </summary>
    private void FixedUpdate()
    {
        // Stick input is ignored while a force from GetForce is acting or the player is stunned or
        // dead. In those states the player is stopped and the run animation is cleared instead.
        if (moveDir.magnitude != 0f && player.GetForce().magnitude == 0f && player.isStunned == false && player.isDead == false)
        {
            player.Move(moveDir);
            player.animator.SetBool("isRunning", true);
        }
        else
        {
            player.Move(Vector2.zero);
            player.animator.SetBool("isRunning", false);
        }
    }


    /// <summary>
    /// Joystick 1 layout: button 2 uses an item, button 3 uses a skill, holding button 1 draws, and
    /// buttons 8 and 9 both pause. Controllers 2 to 6 repeat this with their own joystick and their
    /// own axis suffix.
    /// </summary>
    void Contoller1KeyMapping()
    {
        if(Input.GetKeyDown(KeyCode.Joystick1Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick1Button1))
        {
            player.StartDraw();
        }

        // Key-down and key-up flags last only one frame, which is why they are polled in Update
        // rather than FixedUpdate. Pressing button 1 starts the draw and releasing it ends it.
        if (Input.GetKeyUp(KeyCode.Joystick1Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick1Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick1Button8))
        {
            GameManager.instance.PauseGame();
        }

        var hor = Input.GetAxis("Horizontal1");
        var ver = Input.GetAxis("Vertical1");
        // The vertical axis becomes x and the horizontal axis becomes y. Normalizing keeps
        // diagonals as fast as straight moves: Horizontal1 0.5 and Vertical1 0.5 give (0.707,
        // 0.707). Zero input stays zero, so FixedUpdate stops the player.
        moveDir = new Vector2(ver, hor).normalized;
    }

    void Contoller2KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Joystick2Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick2Button1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Joystick2Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick2Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick2Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick2Button8))
        {
            GameManager.instance.PauseGame();
        }

        // These axis names carry the suffix 2 and must exist in the input settings, just as those
        // for controller 1 do.
        var hor = Input.GetAxis("Horizontal2");
        var ver = Input.GetAxis("Vertical2");
        moveDir = new Vector2(ver, hor).normalized;
    }

    void Contoller3KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Joystick3Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick3Button1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Joystick3Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick3Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick3Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick3Button8))
        {
            GameManager.instance.PauseGame();
        }

        var hor = Input.GetAxis("Horizontal3");
        var ver = Input.GetAxis("Vertical3");
        // x is taken from the vertical axis here as well, the same as for controllers 1 and 2.
        moveDir = new Vector2(ver, hor).normalized;
    }

    void Contoller4KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Joystick4Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick4Button1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Joystick4Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick4Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick4Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick4Button8))
        {
            GameManager.instance.PauseGame();
        }

        var hor = Input.GetAxis("Horizontal4");
        var ver = Input.GetAxis("Vertical4");
        // Controller 4 follows the same layout, with axis suffix 4.
        moveDir = new Vector2(ver, hor).normalized;

    }

    void Contoller5KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Joystick5Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick5Button1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Joystick5Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick5Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick5Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick5Button8))
        {
            GameManager.instance.PauseGame();
        }

        var hor = Input.GetAxis("Horizontal5");
        var ver = Input.GetAxis("Vertical5");
        // Controller 5 follows the same layout, with axis suffix 5.
        moveDir = new Vector2(ver, hor).normalized;
    }

    void Contoller6KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Joystick6Button2))
        {
            player.UseItem();
        }
        if (Input.GetKeyDown(KeyCode.Joystick6Button1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Joystick6Button1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Joystick6Button3))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Joystick6Button9))
        {
            GameManager.instance.PauseGame();
        }
        if (Input.GetKeyDown(KeyCode.Joystick6Button8))
        {
            GameManager.instance.PauseGame();
        }

        var hor = Input.GetAxis("Horizontal6");
        var ver = Input.GetAxis("Vertical6");
        // Controller 6 follows the same layout, with axis suffix 6.
        moveDir = new Vector2(ver, hor).normalized;
    }

    /// <summary>
    /// Keyboard layout: holding G draws, H uses a skill and Y uses an item. There is no pause key.
    /// </summary>
    void Contoller7KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.G))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            player.UseItem();
        }
        
               
        var hor = Input.GetAxis("Horizontal7");
        var ver = Input.GetAxis("Vertical7");
        // Unlike the joystick mappings, horizontal goes to x and vertical to y. So Horizontal7 1
        // and Vertical7 0 give (1, 0).
        moveDir = new Vector2(hor, ver).normalized;
    }

    /// <summary>
    /// A second keyboard layout on the keypad: holding 1 draws, 2 uses a skill and 5 uses an item.
    /// </summary>
    void Contoller8KeyMapping()
    {
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            player.StartDraw();
        }

        if (Input.GetKeyUp(KeyCode.Keypad1))
        {
            player.EndDraw();
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            player.UseSkill();
        }

        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            player.UseItem();
        }


        var hor = Input.GetAxis("Horizontal8");
        var ver = Input.GetAxis("Vertical8");
        // Again the horizontal axis becomes x and the vertical axis becomes y.
        moveDir = new Vector2(hor, ver).normalized;
    }
}
