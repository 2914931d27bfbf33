/*
 * A dropped bomb that arms after activatedTime seconds and shows its HUD. It then pulls Player and
 * Erasers objects toward its centre for bombLife seconds and destroys itself when that countdown
 * ends. The single life field counts up toward arming and, after being reset to bombLife, counts
 * down.
 */
using UnityEngine;

public class MagneticBomb : MonoBehaviour
{
    public float bombLife;
    public float attractForce;
    public float activatedTime;

    public float friction;

    public AudioClip deathClip;

    public GameObject explosionSound;

    private float life;

    public GameObject hud;

    private bool isActivated;

    // Start is called before the first frame update
    void Start()
    {
        hud.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The bomb loses friction's share of its remaining velocity each frame. For example, 0.1
        // removes 10% per frame, so the slowdown depends on frame rate.
        GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, Vector2.zero, friction);

        if (isActivated)
        {
            life -= Time.deltaTime;

            // This is true only on the frame life drops past the clip length. The death clip
            // starts once and ends about when the bomb is destroyed. With a 1.5 s clip, life going
            // from 1.52 to 1.49 triggers it.
            if (life <= deathClip.length && life + Time.deltaTime > deathClip.length)
            {
                GetComponent<AudioSource>().clip = deathClip;
                GetComponent<AudioSource>().Play();
            }

            if (life <= 0)
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            life += Time.deltaTime;

            if (life >= activatedTime)
            {
                isActivated = true;
                hud.SetActive(true);
                Instantiate(explosionSound, transform.position, transform.rotation);

                life = bombLife;

                GetComponent<AudioSource>().Play();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (!(isActivated))
            return;

        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Erasers")
        {
            // Velocity is overwritten rather than pushed, and it scales with distance. An offset
            // of (2, -1) with attractForce 3 gives (6, -3).
            col.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector3(transform.position.x - col.gameObject.transform.position.x, transform.position.y - col.gameObject.transform.position.y, 0) * attractForce;
        }
    }
}
