using UnityEngine;

/// <summary>
/// Carries the menu's choices into the match: how many players joined and, for each slot, its
/// controller, character and team. A single copy lives across scene loads.
/// </summary>
public class ControllerManager : MonoBehaviour
{
    public static ControllerManager instance;

    public int joinedPlayer;
    public int[] playerControllerIndex = new int[4];
    public int[] playerCharacterIndex = new int[4];
    public int[] playerTeamIndex = new int[4];

    /// <summary>
    /// Keeps the first instance through scene loads and destroys later copies.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
