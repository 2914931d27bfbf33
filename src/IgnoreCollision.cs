using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns off physics contact between this object's collider and each listed collider from the
/// start.
/// </summary>
public class IgnoreCollision : MonoBehaviour
{
    public List<Collider2D> targets = new List<Collider2D>();

    // Start is called before the first frame update
    void Start()
    {
        // Uses the first Collider2D on this object; entries in the list must not be null.
        Collider2D col = GetComponent<Collider2D>();
        foreach(Collider2D target in targets)
        {
            Physics2D.IgnoreCollision(col, target);
        }
    }
}
