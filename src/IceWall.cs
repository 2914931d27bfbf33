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
        life -= Time.deltaTime;
        if(life <= 0)
        {
            Destroy(this.gameObject);
        }
    }
}
