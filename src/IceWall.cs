using UnityEngine;

public class IceWall : MonoBehaviour
{
    public float lifeTime;

    float life;

    // Start is called before the first frame update
    void Start()
    {
        life = lifeTime;
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down by a fixed 0.01 per frame rather than by time, so the lifespan depends on
        // frame rate.
        life -= 0.01f;
        if(life <= 0)
        {
            Destroy(this.gameObject);
        }
    }
}
