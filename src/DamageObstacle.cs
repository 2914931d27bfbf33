/*
 * Marks an obstacle and stores its damage amount as a public integer.
 */
using UnityEngine;

public class DamageObstacle : MonoBehaviour
{
    public int damage;
}
