/*
 * A pickup that shows only the icon matching its itemType and removes itself after a random delay
 * between autoDestroyInterval.x and .y seconds. When a live Player-tagged collider enters its
 * trigger, it applies the effect. Bumper, SpeedUp and RangeUp call Player methods with this item's
 * tuning values. IceWall and MagneticBomb store an index in player.ownedItem and spawn the collect
 * sound. Expiry and collection both end in Remove, which drops the object from
 * GameManager.instance.itemList before destroying it.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public ItemType itemType = ItemType.SpeedUp;

    public GameObject bumperIcon;
    public GameObject speedUpIcon;
    public GameObject rangeUpIcon;
    public GameObject iceWallIcon;
    public GameObject magneticBombIcon;

    public float speedUpTime;
    public float speedUpAcceleration;
    public float speedUpDelta;

    public float rangeUpTime;
    public float rangeUpDelta;

    public Vector2 autoDestroyInterval;

    public GameObject collectSound;

    // Start is called before the first frame update
    void Start()
    {
        // Every icon is hidden first so only the one for itemType ends up visible; a type outside
        // the switch leaves none shown.
        bumperIcon.SetActive(false);
        speedUpIcon.SetActive(false);
        rangeUpIcon.SetActive(false);
        iceWallIcon.SetActive(false);
        magneticBombIcon.SetActive(false);

        switch (itemType)
        {
            case ItemType.Bumper:
                bumperIcon.SetActive(true);
                break;
            case ItemType.SpeedUp:
                speedUpIcon.SetActive(true);
                break;
            case ItemType.RangeUp:
                rangeUpIcon.SetActive(true);
                break;
            case ItemType.IceWall:
                iceWallIcon.SetActive(true);
                break;
            case ItemType.MagneticBomb:
                magneticBombIcon.SetActive(true);
                break;
            default:
                break;
        }

        // Remove is named by string, so renaming it breaks this timer without a compile error.
        // With an interval of (5, 10), the item disappears somewhere between 5 and 10 seconds
        // after Start.
        Invoke("Remove", Random.Range(autoDestroyInterval.x, autoDestroyInterval.y));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag.Equals("Player"))
        {
            Player player = collision.gameObject.GetComponent<Player>();

            // A dead player leaves the item in place for someone else.
            if (player.isDead)
                return;

            switch (itemType)
            {
                case ItemType.Bumper:
                    player.GetBumper();
                    break;
                case ItemType.SpeedUp:
                    player.SpeedUp(speedUpTime, speedUpDelta, speedUpAcceleration);
                    break;
                case ItemType.RangeUp:
                    player.RangeUp(rangeUpTime, rangeUpDelta);
                    break;
                case ItemType.IceWall:
                    // The held item is overwritten, not stacked: 0 means ice wall and 1 means
                    // magnetic bomb. Only these two stored types spawn collectSound here.
                    player.ownedItem = 0;
                    Instantiate(collectSound, transform.position, transform.rotation);
                    break;
                case ItemType.MagneticBomb:
                    player.ownedItem = 1;
                    Instantiate(collectSound, transform.position, transform.rotation);
                    break;
                default:
                    break;
            }

            // Collection, like expiry, drops the list entry and destroys the object.
            Remove();
        }
    }

    /// <summary>
    /// The list entry is removed before Destroy so the manager's itemList only holds live pickups.
    /// </summary>
    private void Remove()
    {
        GameManager.instance.itemList.Remove(gameObject);

        Destroy(gameObject);
    }
}
