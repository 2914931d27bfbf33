/*
 * Plays its AudioSource on start, then destroys its object after time seconds.
 */
using UnityEngine;

public class SingleAutoDestroySound : MonoBehaviour
{
    public float time;
    void Start()
    {
        GetComponent<AudioSource>().Play();
        Destroy(gameObject, time);
    }

}
