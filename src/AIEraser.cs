/*
 * An AI-controlled eraser wanders toward random points inside its startPoint–endPoint rectangle,
 * is knocked back by bumpers, and clears a circle of cells in the shared grid
 * GameManager.instance.colorList every frame. Update first lets any knockback force decay, and
 * wandering resumes only once that force reaches zero and no collider without the "Erasers" tag is
 * touching it. A cell change sets GameManager.instance.needChange.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIEraser : MonoBehaviour
{
    public Color targetColor = new Color(0f, 0f, 0f, 0f);

    public float paintRange = 5f;
    public float speed = 2f;

    public Vector2 startPoint;
    public Vector2 endPoint;
    Vector3 target;

    Rigidbody2D rb;
    public Vector3 force;
    bool isBlocked;
    bool isDead;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        Physics2D.IgnoreLayerCollision(8, 9);
        isDead = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead || GameManager.instance.isEnded)
            return;
        List<ContactPoint2D> contactPoints = new List<ContactPoint2D>();
        rb.GetContacts(contactPoints);

        // Knockback shrinks by 0.1 each frame, whatever the deltaTime, and snaps to zero below
        // 0.1; for example 0.35 becomes 0.25, 0.15, 0.05, then 0.
        if (force.magnitude > 0)
        {
            if (force.magnitude < 0.1f)
            {
                force = Vector3.zero;
            }
            else
            {
                force -= force.normalized * 0.1f;
            }
        }
        transform.position += force * Time.deltaTime;

        isBlocked = false;
        // Contacts with other erasers never block movement; any other contact does.
        for (int i = 0; i < contactPoints.Count; i++)
        {
            if (!contactPoints[i].collider.tag.Equals("Erasers"))
            {
                isBlocked = true;
                break;
            }
        }

        if (!isBlocked && force.magnitude == 0)
        {
            Move();

            // Picks a new destination while touching another eraser.
            if (contactPoints.Count != 0)
                RefreshTarget();
        }
        CleanPixels();
    }

    void Move()
    {
        rb.velocity = Vector2.zero;
        if (Vector3.Distance(target, transform.position) < 0.05f)
            RefreshTarget();
        Vector3 dir = (target - transform.position).normalized;
        transform.position += dir * speed * Time.deltaTime;
    }

    void RefreshTarget()
    {
        // The target is drawn uniformly within the rectangle, with z fixed at 0.
        target = new Vector3(Random.Range(startPoint.x, endPoint.x), Random.Range(startPoint.y, endPoint.y), 0);
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        RefreshTarget();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag.Equals("Bumper"))
        {
            // Pushes the eraser directly away from the bumper's position, at GameManager's
            // bumperForce.
            force = (transform.position - collision.transform.position).normalized * GameManager.instance.bumperForce;
            collision.GetComponentInParent<Player>().LoseBumper();
        }
    }

    public void Die()
    {
        // Die does nothing without a child Animator; otherwise the collider is disabled and the
        // object lasts one second for the animation.
        if (GetComponentInChildren<Animator>() != null)
        {
            GetComponentInChildren<Animator>().SetTrigger("Die");
            GetComponent<Collider2D>().enabled = false;
            isDead = true;
            Destroy(gameObject, 1f);
        }
    }

    void CleanPixels()
    {
        // Screen pixels divided by 5 give grid cells; screen x 250 with paintRange 5 gives posX 50
        // and a span of 45 to 55 before clamping.
        int minX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5 - paintRange);
        int maxX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5 + paintRange);
        int minY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5 - paintRange);
        int maxY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5 + paintRange);
        int posX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5);
        int posY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5);

        if (minX < GameManager.instance.startPoint.x) minX = (int)GameManager.instance.startPoint.x;
        if (maxX > (int)GameManager.instance.endPoint.x) maxX = (int)GameManager.instance.endPoint.x;
        if (minY < GameManager.instance.startPoint.y) minY = (int)GameManager.instance.startPoint.y;
        if (maxY > (int)GameManager.instance.endPoint.y) maxY = (int)GameManager.instance.endPoint.y;

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                // The test is strict, so cells exactly paintRange away stay unchanged.
                if (Mathf.Pow(Mathf.Abs(posX - i), 2) + Mathf.Pow(Mathf.Abs(posY - j), 2) < (paintRange * paintRange))
                {
                    // needChange is set only when a cell actually changes colour.
                    if (!GameManager.instance.colorList[i, j].Equals(targetColor))
                    {
                        GameManager.instance.colorList[i, j] = targetColor;
                        GameManager.instance.needChange = true;
                    }
                }
            }
        }
    }
}
