/*
 * Spawns the two thrown items, an ice wall and a magnetic bomb, in the direction the owning Player
 * aims. Both play their sound on the shared AudioSource, aim along controllerDir and fall back to
 * the sprite's facing side when there is no input.
 */
using UnityEngine;

public class PlayerItems : MonoBehaviour
{
    public GameObject iceWall;
    public GameObject magneticBomb;
    public float throwBombForce;
    public float iceWallDistance;

    public AudioClip throwClip;
    public AudioClip iceWallClip;
    Player player;
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
    }

    public void IceWall()
    {
        GetComponent<AudioSource>().clip = iceWallClip;
        GetComponent<AudioSource>().Play();
        // When there is no aim input, the sign of the sprite's x scale decides the direction:
        // positive means right, anything else means left.
        Vector2 dir = player.controllerDir.normalized;
        if (dir.magnitude == 0)
        {
            if (gameObject.GetComponent<Player>().playerSprite.transform.localScale.x > 0)
            {
                dir = new Vector2(1, 0);
            }
            else
            {
                dir = new Vector2(-1, 0);
            }
        }
        // Atan2 takes x first here, so the result measures clockwise from up. For dir (1,0) the
        // angle is 90, the rotation is -90 about z, and the wall's local up points right.
        var angle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
        Instantiate(iceWall, 
            (player.transform.position) +new Vector3(dir.x, dir.y)* iceWallDistance, Quaternion.Euler(0,0, -angle));
    }

    public void MagneticBomb()
    {
        GetComponent<AudioSource>().clip = throwClip;
        GetComponent<AudioSource>().Play();
        Vector2 dir = player.controllerDir.normalized;
        if (dir.magnitude == 0)
        {
            if(gameObject.GetComponent<Player>().playerSprite.transform.localScale.x > 0)
            {
                dir = new Vector2(1, 0);
            }
            else
            {
                dir = new Vector2(-1, 0);
            }
        }
        var bomb =Instantiate(magneticBomb, 
            (player.transform.position) + (0.1f* new Vector3(dir.x, dir.y)),Quaternion.identity);

        // The new bomb is set to pass through every AIEraser and every character listed by
        // GameManager.
        foreach(var ai in FindObjectsOfType<AIEraser>())
        {
            Physics2D.IgnoreCollision(ai.GetComponent<Collider2D>(), bomb.GetComponent<Collider2D>());
        }

        foreach (var c in GameManager.instance.characters)
        {
            Physics2D.IgnoreCollision(c.GetComponent<Collider2D>(), bomb.GetComponent<Collider2D>());
        }

        // dir has length one, so the bomb's launch speed equals throwBombForce.
        bomb.GetComponent<Rigidbody2D>().velocity = dir * throwBombForce;
    }
}
