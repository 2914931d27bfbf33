/*
 * Drives one player in a 2D painting game, taking per-character stats from arrays indexed by
 * characterType. Move steers the Rigidbody2D velocity with inertia, while Update adds three
 * decaying push vectors straight onto the transform and, while drawing, paints a disc of cells
 * into GameManager.instance.colorList. Triggers and collisions apply knockback, damage and stun,
 * and timed effects (speed, paint range, stun, invulnerability) are coroutines that undo their
 * change when they finish. Death hides the sprite, makes the collider a trigger and schedules
 * Respawn. Start caches components and base stats, so other methods rely on it having run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public Color playerColor;
    public GameObject playerSprite;

    [Header("Character Status")]
    public float[] basicHitForce; //击退力度
    public float protectTime; //碰墙减血后无敌时间
    public int[] health; //生命值
    public float[] skillCoolDown; //技能CD
    [Range(0, 3)]
    public int characterType; //不同角色类型
    public float[] spawnTime; //死亡重生时间
    [Header("Move Status")]
    public float[] runSpeed; //移速
    /// <summary>
    /// StartDraw swaps these in for runSpeed and runAcceleration, and EndDraw swaps them back.
    /// </summary>
    public float[] drawSpeed;
    public float[] runAcceleration; //加速度
    public float[] drawAcceleration;
    /// <summary>
    /// Used as the Lerp t on each Move call: 0 never moves velocity toward the target, 1 snaps to
    /// it.
    /// </summary>
    public float frictionLerpValue; //惯性滑动
    /// <summary>
    /// Radius in 5-pixel screen cells; DrawPixels paints cells whose squared distance is below this
    /// value squared.
    /// </summary>
    public float[] paintRange; //涂色范围指数（覆盖范围为涂色范围指数平方）
    /// <summary>
    /// Start ignores collisions between this object and its own collider, so only other players'
    /// bumpers reach the "Bumper" trigger branch.
    /// </summary>
    public GameObject bumperObject; //碰撞保护罩

    [Header("Animation")]
    public Animator animator;

    [Header("Player Audio Sources")]
    public AudioClip speedUpSoundClip;
    public AudioClip bumperSoundClip;
    public AudioClip rangeUpSoundClip;
    public AudioClip hurtSoundClip;
    public AudioClip deathSoundClip;
    public AudioClip colldingSoundClip;
    public AudioClip skillNotReadySoundClip;
    public AudioClip playerStunnedSoundClip;
    public AudioClip respawnSoundClip;

    [HideInInspector]
    public int playerColorIndex; //对应ColorManager颜色List和GameManager的玩家计数
    [HideInInspector]
    public float moveSpeed; //实际移速
    [HideInInspector]
    public bool isDrawing; //玩家是否正在涂色
    [HideInInspector]
    public int ownedItem = -1; //玩家持有道具
    [HideInInspector]
    public int currentHealth; //生命值
    [HideInInspector]
    public float currentCoolDown; //技能CD
    [HideInInspector]
    public Vector3 additionalForce; //形如击退等可以叠加的额外的力，把额外的力叠加到移动和涂色行为中
    [HideInInspector]
    public Vector3 basicForce; //角色碰撞带来的力
    [HideInInspector]
    public Vector3 skillForce; //技能产生的力
    [HideInInspector]
    public bool isStunned;
    [HideInInspector]
    public bool isDead;
    [HideInInspector]
    public Vector2 controllerDir;
    [HideInInspector]
    public bool isUsingSkill;

    private bool isBumperOn; //护盾状态
    private Rigidbody2D rb; //角色刚体
    private bool isSpeedUp; //是否正在加速
    private bool isRangeUp; //是否正在加强涂色范围
    private float currentPaintRange; //当前实时涂色范围指数
    /// <summary>
    /// Target velocity built by Move; rb.velocity is lerped toward it.
    /// </summary>
    private Vector2 movementVelocity; //ForceMode ACC/VAC都只在玩家实际收到可控制移动控制才会实现，没操作的情况下只受额外力作用影响自动移动，遇阻力停止
    private Coroutine speedco;
    private Coroutine rangeco;
    private Coroutine stunco;

    /// <summary>
    /// Swapped between run and draw values; buffs are added on top of it.
    /// </summary>
    private float basicMoveSpeed;
    private float basicAcceleration;

    private float buffMoveSpeed; //加速buff等增加的移动速度，跟随角色刚体运动，移动方向会受基础移速和加速度的约束
    private float buffMoveAcceleration; //加速buff等增加的加速度

    private Vector3 lastPos;

    /// <summary>
    /// Cleared only by a damaging wall hit; lasers check it but do not clear it.
    /// </summary>
    private bool canTakeDamage; //角色是否正处于可受伤状态

    private PlayerSkills ps;
    private PlayerItems pi;

    private AudioSource audioSource;

    /// <summary>
    /// Captured once in Start, so the player always respawns where they began.
    /// </summary>
    private Vector3 respawnPos;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        ps = GetComponent<PlayerSkills>();
        pi = GetComponent<PlayerItems>();
        audioSource = GetComponent<AudioSource>();
        isBumperOn = false;
        // The player's own bumper must not trigger or block the player.
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), bumperObject.GetComponent<Collider2D>());
        bumperObject.SetActive(false);
        isDrawing = false;
        isUsingSkill=false;
        lastPos = transform.position;
        // The player starts in run mode; StartDraw switches the values.
        basicMoveSpeed = runSpeed[characterType];
        basicAcceleration = runAcceleration[characterType]; 
        currentHealth = health[characterType];
        currentCoolDown = skillCoolDown[characterType];
        currentPaintRange = paintRange[characterType];
        ownedItem = -1;
        canTakeDamage = true;
        respawnPos = transform.position;
    }

    void Update()
    {
        // Ticks up once per frame and then clamps: with skillCoolDown 3, a value of 3.01 becomes
        // exactly 3 on the next frame, so UseSkill's comparison passes.
        if (currentCoolDown < skillCoolDown[characterType])
        {
            currentCoolDown += Time.deltaTime;
        }
        else
        {
            currentCoolDown = skillCoolDown[characterType];
        }
        //每点都有额外力，额外力自动衰减才会实现
        if (additionalForce.magnitude > 0)
        {
            if (additionalForce.magnitude < 0.1f)
            {
                additionalForce = Vector3.zero;
            }
            else
            {
                additionalForce -= additionalForce.normalized * 0.1f;
            }
        }
        if (basicForce.magnitude > 0)
        {
            if (basicForce.magnitude < 0.1f)
            {
                basicForce = Vector3.zero;
            }
            else
            {
                basicForce -= basicForce.normalized * 0.1f;
            }
        }
        if (skillForce.magnitude > 0)
        {
            if (skillForce.magnitude < 0.1f)
            {
                skillForce = Vector3.zero;
            }
            else
            {
                skillForce -= skillForce.normalized * 0.1f;
            }
        }
        // The forces move the transform directly, alongside the Rigidbody velocity that Move sets.
        transform.position += additionalForce * Time.deltaTime + basicForce * Time.deltaTime + skillForce * Time.deltaTime;
        // Only additionalForce blocks painting; basicForce and skillForce do not.
        if (isDrawing && additionalForce.magnitude==0 && !isStunned && !isDead)
        {
            DrawPixels();
            animator.SetBool("isPainting", true);
        }
        else
        {
            animator.SetBool("isPainting", false);
        }
        lastPos = transform.position;
    }

    public void Move(Vector2 dir)
    {
        // Stored before any early return, so other code sees the latest input even while the
        // player slides.
        controllerDir = dir;
        //动画
        if (dir.x >= 0 && Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
        {
            animator.SetInteger("Direction", 0);
            playerSprite.transform.localScale = new Vector3(Mathf.Abs(playerSprite.transform.localScale.x), playerSprite.transform.localScale.y, playerSprite.transform.localScale.z);
        }
        else if(dir.x<0 && Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
        {
            animator.SetInteger("Direction", 0);
            playerSprite.transform.localScale = new Vector3(-Mathf.Abs(playerSprite.transform.localScale.x), playerSprite.transform.localScale.y, playerSprite.transform.localScale.z);
        }
        else if (dir.y > 0)
        {
            animator.SetInteger("Direction", 1);
            playerSprite.transform.localScale = new Vector3(Mathf.Abs(playerSprite.transform.localScale.x), playerSprite.transform.localScale.y, playerSprite.transform.localScale.z);
        }
        else
        {
            animator.SetInteger("Direction", -1);
            playerSprite.transform.localScale = new Vector3(Mathf.Abs(playerSprite.transform.localScale.x), playerSprite.transform.localScale.y, playerSprite.transform.localScale.z);
        }
        // Published speed cap: base plus any active speed buff.
        moveSpeed = basicMoveSpeed + buffMoveSpeed;
        //惯性滑动
        if (dir.magnitude == 0 || isUsingSkill)
        {
            if (!isUsingSkill)
            {
                animator.SetInteger("Direction", 0);
            }
            movementVelocity = Vector2.Lerp(movementVelocity, Vector2.zero, frictionLerpValue);
            if(rb != null)
            {
                rb.velocity = Vector2.Lerp(rb.velocity, movementVelocity, frictionLerpValue);
            }
            return;
        }
        // Scaled by fixedDeltaTime, so each call adds a fixed step: dir (1,0), acceleration 20 and
        // a step of 0.02 add 0.4 per call, until the clamp at run speed plus buff.
        movementVelocity += dir * (basicAcceleration + buffMoveAcceleration) * Time.fixedDeltaTime;
        movementVelocity = Vector2.ClampMagnitude(movementVelocity, basicMoveSpeed + buffMoveSpeed);
        if(rb != null)
        {
            rb.velocity = Vector2.Lerp(rb.velocity, movementVelocity, frictionLerpValue);
        }
    }

    //供PlayerController调用，绘画模式开启
    public void StartDraw()
    {
        // Only the base values change, so an active speed buff carries over into draw mode.
        isDrawing = true;
        basicMoveSpeed = drawSpeed[characterType];
        basicAcceleration = drawAcceleration[characterType];
    }

    //供PlayerController调用，绘画模式关闭
    public void EndDraw()
    {
        isDrawing = false;
        basicMoveSpeed = runSpeed[characterType];
        basicAcceleration = runAcceleration[characterType];
    }

    public Vector3 GetForce()
    {
        // Returns only additionalForce, not basicForce or skillForce.
        return additionalForce;
    }

    //角色与其他游戏内物体碰撞处理
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Pushes this player away from the bumper's centre and then removes the bumper from its
        // owner, so one hit uses it up.
        if (collision.tag.Equals("Bumper"))
        { 
            //击退处理
            additionalForce += (transform.position - collision.transform.position).normalized * GameManager.instance.bumperForce;

            //碰撞盾触发之后盾消失
            collision.GetComponentInParent<Player>().LoseBumper();
        }
        if (collision.tag.Equals("Laser") && canTakeDamage)
        {
            // Lasers deal a fixed 50 and start no invulnerability window.
            TakeDamage(50);
        }
        if (collision.tag.Equals("Stun"))
        {
            // Sets the flag with no timer; of the code here, only a StunTimer run clears it.
            isStunned = true;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Equals("Player"))
        {
            // Each player's handler pushes the other, so both are knocked apart by the hitter's
            // basicHitForce.
            collision.gameObject.GetComponent<Player>().basicForce += (collision.transform.position - transform.position).normalized * basicHitForce[characterType];
            // A nonzero skillForce marks an active dash, which adds PlayerSkills' dash push.
            if (skillForce.magnitude != 0)
            {
                collision.gameObject.GetComponent<Player>().basicForce += (collision.transform.position - transform.position).normalized * ps.dashForceToTarget;
            }
            audioSource.clip = colldingSoundClip;
            audioSource.Play();
        }
        if (collision.gameObject.tag.Equals("Wall"))
        {
            DamageObstacle dmgObstacle = collision.gameObject.GetComponent<DamageObstacle>();
            // Only walls with a DamageObstacle hurt, and each hit starts a protectTime window
            // without damage.
            if(dmgObstacle!=null && canTakeDamage)
            {
                TakeDamage(dmgObstacle.damage);
                canTakeDamage = false;
                StartCoroutine(ProtectPlayer());
            }
        }
    }

    //获得碰撞盾
    public void GetBumper()
    {
        isBumperOn = true;
        audioSource.clip = bumperSoundClip;
        audioSource.Play();
        bumperObject.SetActive(true);
    }

    //道具失效
    public void LoseBumper()
    {
        isBumperOn = false;
        bumperObject.SetActive(false);
    }

    //有时间限制的加速buff
    public void SpeedUp(float time, float delta, float acc)
    {
        audioSource.clip = speedUpSoundClip;
        audioSource.Play();
        // A repeat call only restarts the timer and keeps the first call's delta and acc:
        // SpeedUp(3, 2, a) and then SpeedUp(5, 4, b) two seconds later keep +2 until 5 seconds
        // after the second call.
        if (isSpeedUp)
        {
            StopCoroutine(speedco);
            speedco = StartCoroutine(SpeedTimer(time));
        }
        else
        {
            buffMoveSpeed = delta;
            buffMoveAcceleration = acc;
            isSpeedUp = true;
            speedco = StartCoroutine(SpeedTimer(time));
        }
    }

    private IEnumerator SpeedTimer(float time)
    {
        yield return new WaitForSeconds(time);
        buffMoveSpeed = 0;
        buffMoveAcceleration = 0;
        isSpeedUp = false;
    }

    //有时间限制的涂色范围加强
    public void RangeUp(float time, float delta)
    {
        audioSource.clip = rangeUpSoundClip;
        audioSource.Play();
        // A repeat call restarts the timer without adding again, and the restarted timer later
        // subtracts the latest call's delta.
        if (isRangeUp)
        {
            StopCoroutine(rangeco);
            rangeco = StartCoroutine(RangeTimer(time, delta));
        }
        else
        {
            currentPaintRange += delta;
            isRangeUp = true;
            rangeco = StartCoroutine(RangeTimer(time, delta));
        }
    }

    private IEnumerator RangeTimer(float time, float delta)
    {
        yield return new WaitForSeconds(time);
        currentPaintRange -= delta;
        isRangeUp = false;
    }

    //受伤后获得可自动清退时间的无敌时间
    private IEnumerator ProtectPlayer()
    {
        yield return new WaitForSeconds(protectTime);
        canTakeDamage = true;
    }

    //玩家有操作的情况下操纵角色使用技能
    public void UseSkill()
    {
        // Casting is refused during knockback, stun, game end or death, and this path plays no
        // sound.
        if (additionalForce.magnitude != 0 || isStunned || GameManager.instance.isEnded || isDead)
        {
            return;
        }
        if (currentCoolDown < skillCoolDown[characterType])
        {
            audioSource.clip = skillNotReadySoundClip;
            audioSource.Play();
            return;
        }
        // characterType is limited to 0 to 3 in the Inspector, one skill each; the cooldown resets
        // after the switch.
        switch (characterType)
        {
            case 0:
                ps.Dash();
                break;
            case 1:
                ps.Stun();
                break;
            case 2:
                ps.TeleportBall();
                break;
            case 3:
                ps.ShootRazer();
                break;
        }
        currentCoolDown = 0;
    }

    //技能动作完成前不能移动
    public void PlaySkillAnimation(float time)
    {
        isUsingSkill = true;
        // Called by name after time seconds; until then isUsingSkill makes Move coast and UseItem
        // refuse.
        Invoke("EndSkillAnimation", time);
    }

    private void EndSkillAnimation()
    {
        isUsingSkill = false;
    }

    //玩家有操作的情况下操纵角色使用道具
    public void UseItem()
    {
        if (ownedItem < 0 || additionalForce.magnitude != 0 || isStunned || GameManager.instance.isEnded || isDead || isUsingSkill)
        {
            return;
        }
        switch (ownedItem)
        {
            case 0:
                pi.IceWall(); 
                break;
            case 1:
                pi.MagneticBomb();
                break;
        }
        // The item is used up after one use, and unknown ids are cleared without effect.
        ownedItem = -1;
    }

    //玩家受到伤害
    public void TakeDamage(int damage)
    {
        // Damage to a dead player is ignored, so the death path runs once per life.
        if (isDead) return;
        currentHealth -= damage;

        audioSource.clip = hurtSoundClip;
        audioSource.Play();

        // Overkill clamps health at 0, and the death clip replaces the hurt clip on the same
        // source.
        if (currentHealth <= 0)
        {
            currentHealth = 0;

            audioSource.clip = deathSoundClip;
            audioSource.Play();

            animator.gameObject.SetActive(false);
            isDead = true;
            ownedItem = -1;
            basicForce = Vector3.zero;
            additionalForce = Vector3.zero;
            skillForce = Vector3.zero;
            LoseBumper();
            // A trigger collider no longer blocks other players, so the dead player can be passed
            // through until Respawn turns it back.
            GetComponent<Collider2D>().isTrigger = true;
            GetComponent<PlayerSkills>().DestroyTeleBall();
            StartCoroutine(Respawn());
        }
    }

    //玩家死亡后重生
    private IEnumerator Respawn()
    {
        // Restores position, full health and a ready skill; buffs and isStunned are left as they
        // were.
        yield return new WaitForSeconds(spawnTime[characterType]);
        transform.position = respawnPos;
        isDead = false;
        currentCoolDown = skillCoolDown[characterType];
        currentHealth = health[characterType];
        GetComponent<Collider2D>().isTrigger = false;
        animator.gameObject.SetActive(true);
        audioSource.clip = respawnSoundClip;
        audioSource.Play();
    }

    public void Stun(float time)
    {
        audioSource.clip = playerStunnedSoundClip;
        audioSource.Play();
        if (isStunned)
        {
            StopCoroutine(stunco);
            stunco = StartCoroutine(StunTimer(time));
        }
        else
        {
            isStunned = true;
            stunco = StartCoroutine(StunTimer(time));
        }
    }

    private IEnumerator StunTimer(float time)
    {
        yield return new WaitForSeconds(time);
        isStunned = false;
    }

    //玩家绘画，计算实际绘画范围
    public void DrawPixels()
    {
        // Screen pixels are divided by 5 into the grid cells of colorList, and the box spans the
        // paint range around the player's cell.
        int startX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5 - currentPaintRange);
        int endX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5 + currentPaintRange);
        int startY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5 - currentPaintRange);
        int endY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5 + currentPaintRange);
        int playerPosX = (int)(Camera.main.WorldToScreenPoint(transform.position).x / 5);
        int playerPosY = (int)(Camera.main.WorldToScreenPoint(transform.position).y / 5);

        // Clamping to GameManager's start and end points keeps i and j inside the painted grid.
        if (startX < GameManager.instance.startPoint.x)
        {
            startX = (int)GameManager.instance.startPoint.x;
        }
        if (endX > (int)GameManager.instance.endPoint.x)
        {
            endX = (int)GameManager.instance.endPoint.x;
        }

        if (startY < GameManager.instance.startPoint.y)
        {
            startY = (int)GameManager.instance.startPoint.y;
        }
        if (endY > (int)GameManager.instance.endPoint.y)
        {
            endY = (int)GameManager.instance.endPoint.y;
        }
        for (int i = startX; i <= endX; i++)
        {
            for (int j = startY; j <= endY; j++)
            {
                // Strictly inside the circle: at cell (100,50) with range 3, cell (103,50) has
                // distance squared 9, which is not below 9, so it is skipped, while (102,52) gives
                // 8 and is painted.
                if ((Mathf.Pow(Mathf.Abs(playerPosX - i), 2) + Mathf.Pow(Mathf.Abs(playerPosY - j), 2) < currentPaintRange * currentPaintRange) && (!GameManager.instance.colorList[i,j].Equals(playerColor)))
                {
                    GameManager.instance.colorList[i, j] = playerColor;
                    // Set only when a cell actually changes, so frames that repaint owned cells
                    // leave needChange alone.
                    GameManager.instance.needChange = true;
                }
            }
        }
    }
}
