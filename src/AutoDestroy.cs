using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float delay = 0.7f;
    // Start is called before the first frame update
    void Start()
    {
        // Removes this object delay seconds after it starts, 0.7 by default.
        Destroy(gameObject, delay);
    }
}
