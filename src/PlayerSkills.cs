/*
 * Runs four player abilities, each started by a public method: a dash, a delayed laser, a
 * two-press teleport ball, and a delayed area stun. Aim comes from Player.controllerDir. When
 * there is no input, it falls back to the sprite's facing, taken from the sign of localScale.x.
 * Delayed steps are scheduled by name with Invoke, so ShootRazer and Stun only start the
 * animation, the sound and a timer. The teleBall and isBallExisted fields carry teleport state
 * between calls: the first call launches a ball, the next one moves the player to it. Stun hits up
 * to four GameManager characters.
 */
using UnityEngine;

public class PlayerSkills : MonoBehaviour
{

    public float dashForce;
    public float dashForceToTarget;
    public GameObject laserPerfab;
    public GameObject[] teleBallPerfab;
    /// <summary>
    /// True from ball launch until activation or DestroyTeleBall, and it picks which branch
    /// TeleportBall runs.
    /// </summary>
    private bool isBallExisted;
    public float teleForce;
    public float laserDelay;
    public float laserExistTime;
    public Vector3 lasetShootPosOffset;

    public float stunRange;
    public float stunTime;
    public float stunDelay;
    public int stunDamage;
    public GameObject stunRangeEffect;

    public AudioClip dashSoundClip;
    public AudioClip stunStrikeSoundClip;
    public AudioClip teleportBallShootSoundClip;
    public AudioClip teleportBallActivateSoundClip;
    public AudioClip laserChargingSoundClip;
    public AudioClip laserShootSoundClip;

    private Player player;
    private Rigidbody2D rb;


    private GameObject teleBall;
    private float ballForce;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        player = GetComponent<Player>();
        // Starts false, so the first TeleportBall call launches a ball rather than teleporting.
        isBallExisted = false;
    }

    public void Dash()
    {

        Vector2 dashDir = player.controllerDir.normalized;

        // A zero controllerDir stays zero after normalizing, so facing decides: a positive
        // localScale.x means right.
        if (dashDir.magnitude == 0)
        {
            if (gameObject.GetComponent<Player>().playerSprite.transform.localScale.x > 0)
            {
                dashDir = new Vector2(1, 0);
            }
            else
            {
                dashDir = new Vector2(-1, 0);
            }

        }

        Vector2 dashForceVector = dashDir * dashForce;

        // Added to player.skillForce rather than the Rigidbody2D, so repeated dashes accumulate;
        // dashForce 10 with direction (0.6, 0.8) adds (6, 8, 0).
        player.skillForce += new Vector3(dashForceVector.x, dashForceVector.y, 0);

        GetComponent<AudioSource>().clip = dashSoundClip;
        GetComponent<AudioSource>().Play();
    }

    public void ShootRazer()
    {
        // The charging sound and animation begin now, and Shoot runs laserDelay seconds later,
        // found by its method name.
        Invoke("Shoot", laserDelay);
        player.animator.SetTrigger("EnterSkillState");

        GetComponent<AudioSource>().clip = laserChargingSoundClip;
        GetComponent<AudioSource>().Play();

        player.PlaySkillAnimation(laserDelay);
    }

    private void Shoot()
    {
        player.animator.SetTrigger("ExitSkillState");

        GetComponent<AudioSource>().clip = laserShootSoundClip;
        GetComponent<AudioSource>().Play();

        // Not normalized here, unlike Dash and TeleportBall.
        Vector2 shootDir = player.controllerDir;

        if (shootDir == Vector2.zero)
        {
            if (player.playerSprite.transform.localScale.x > 0)
            {
                GameObject g = Instantiate(laserPerfab, transform.position + lasetShootPosOffset, new Quaternion());
                // Each collider on the player and its children ignores the laser's first child
                // collider, so the beam passes through its shooter.
                Collider2D[] hostColliders = GetComponentsInChildren<Collider2D>();
                foreach (var item in hostColliders)
                {
                    Physics2D.IgnoreCollision(item, g.GetComponentInChildren<Collider2D>());
                }
                g.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                Destroy(g, laserExistTime);
            }
            else
            {
                GameObject g = Instantiate(laserPerfab, transform.position + lasetShootPosOffset, Quaternion.Euler(0, 0, -180));
                Collider2D[] hostColliders = GetComponentsInChildren<Collider2D>();
                foreach (var item in hostColliders)
                {
                    Physics2D.IgnoreCollision(item, g.GetComponentInChildren<Collider2D>());
                }
                g.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                Destroy(g, laserExistTime);
            }
        }
        else
        {
            float direction;
            // Acos only returns 0 to π, so the sign of y picks the lower half; aiming (0, -1)
            // gives Acos(0) = π/2, negated to -90°.
            if (shootDir.y > 0)
            {
                direction = Mathf.Acos(Vector2.Dot(shootDir, new Vector2(1, 0)));
            }
            else
            {
                direction = -Mathf.Acos(Vector2.Dot(shootDir, new Vector2(1, 0)));
            }
            GameObject g = Instantiate(laserPerfab, transform.position + lasetShootPosOffset, Quaternion.Euler(0, 0, direction * Mathf.Rad2Deg));
            Collider2D[] hostColliders = GetComponentsInChildren<Collider2D>();
            foreach (var item in hostColliders)
            {
                Physics2D.IgnoreCollision(item, g.GetComponentInChildren<Collider2D>());
            }
            g.GetComponentInChildren<SpriteRenderer>().color = Color.white;
            Destroy(g, laserExistTime);
        }


    }

    public void TeleportBall()
    {

        if (!isBallExisted)
        {
            GetComponent<AudioSource>().clip = teleportBallShootSoundClip;
            GetComponent<AudioSource>().Play();

            // The prefab is picked by playerColorIndex, which must be within the teleBallPerfab
            // array.
            teleBall = Instantiate(teleBallPerfab[player.playerColorIndex], gameObject.GetComponent<Transform>().position, Quaternion.identity);

            Vector2 teleportBallDir = player.controllerDir.normalized;

            if (teleportBallDir.magnitude == 0)
            {
                if (gameObject.GetComponent<Player>().playerSprite.transform.localScale.x > 0)
                {
                    teleportBallDir = new Vector2(1, 0);
                }
                else
                {
                    teleportBallDir = new Vector2(-1, 0);
                }

            }

            // The force is applied only once, at launch, and physics moves the ball after that.
            teleBall.GetComponent<Rigidbody2D>().AddForce(teleportBallDir * teleForce);

            // Checks four character slots and skips inactive ones; the caster is included, so the
            // ball ignores every active character.
            for (int x = 0; x < 4; x++)
            {
                if (GameManager.instance.characters[x].activeSelf)
                {
                    Physics2D.IgnoreCollision(GameManager.instance.characters[x].GetComponent<Collider2D>(), teleBall.GetComponent<Collider2D>());
                }
            }

            foreach (AIEraser aIEraser in FindObjectsOfType<AIEraser>())
            {
                Physics2D.IgnoreCollision(aIEraser.GetComponent<Collider2D>(), teleBall.GetComponent<Collider2D>());
            }
            isBallExisted = true;
        }
        else
        {
            GetComponent<AudioSource>().clip = teleportBallActivateSoundClip;
            GetComponent<AudioSource>().Play();

            // The second press moves the player to wherever the ball is now, then removes it.
            transform.position = teleBall.transform.position;
            Destroy(teleBall);
            player.animator.SetTrigger("ReleaseSkill");
            isBallExisted = false;
        }
    }


    /// <summary>
    /// Clears the ball without teleporting, so the next TeleportBall call launches a fresh one.
    /// </summary>
    public void DestroyTeleBall()
    {
        Destroy(teleBall);
        isBallExisted = false;
    }

    public void Stun()
    {
        player.animator.SetTrigger("ReleaseSkill");
        player.PlaySkillAnimation(stunDelay);
        // The strike lands 0.3 s before the skill animation's length ends; with stunDelay 1 it
        // fires at 0.7 s.
        Invoke("StunSound", stunDelay - 0.3f);
    }

    private void StunSound()
    {
        GetComponent<AudioSource>().clip = stunStrikeSoundClip;
        GetComponent<AudioSource>().Play();

        // The effect spawns where the caster stands at strike time, not where the cast began.
        Instantiate(stunRangeEffect, transform.position, transform.rotation);

        for (int x = 0; x < 4; x++)
        {
            // A target must be active, not the caster, and within stunRange inclusive; the
            // distance is in 3D, so z counts.
            if (GameManager.instance.characters[x].activeSelf && GameManager.instance.characters[x] != this.gameObject && Vector3.Distance(GameManager.instance.characters[x].transform.position, transform.position) <= stunRange)
            {
                GameManager.instance.characters[x].GetComponent<Player>().Stun(stunTime);
                GameManager.instance.characters[x].GetComponent<Player>().TakeDamage(stunDamage);
            }
        }
    }

    /// <summary>
    /// Uses the same targeting as StunSound but only stuns: no damage, sound or effect.
    /// </summary>
    private void RealStun()
    {
        for (int x = 0; x < 4; x++)
        {
            if (GameManager.instance.characters[x].activeSelf && GameManager.instance.characters[x] != this.gameObject && Vector3.Distance(GameManager.instance.characters[x].transform.position, transform.position) <= stunRange)
            {
                GameManager.instance.characters[x].GetComponent<Player>().Stun(stunTime);
            }
        }
    }



}
