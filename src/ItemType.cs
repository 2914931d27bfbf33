/*
 * Names five item kinds; None comes first, so it is the enum's default.
 */
using UnityEngine;

public enum ItemType
{
    None,
    Bumper,
    SpeedUp,
    RangeUp,
    IceWall,
    MagneticBomb
}
