/*
 * Runs one numbered ball. Init sets its number, sprite, collider and shadow, and StartFall then
 * releases it into physics. Collisions with a ball of the same number, or with any ball numbered
 * up to 512 when this ball is colorful, go to Game.Combine. The first collision after StartFall
 * also picks between GameOver and SpawnNextBall by comparing the ball's height with the world's
 * death line. While hammer mode is on, clicking the ball breaks it.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class Ball : MonoBehaviour
{
    public SpriteRenderer ballSpriteRenderer;
    public SpriteRenderer shadownSpriteRenderer;

    public int number;

    /// <summary>
    /// Set by StartFall and cleared on this ball's first collision; it is passed to Combine and
    /// gates the game-over check.
    /// </summary>
    private bool m_IsFalling;

    private Rigidbody m_Rigidbody;

    /// <summary>
    /// The exponent of the number as a power of two, filled in by CalcPower.
    /// </summary>
    private int m_Power = 1;

    private bool m_IsColorful;

    private Collider m_Collider;

    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    void OnMouseUpAsButton()
    {
        if (Game.IsUsingHammer)
        {
            FindObjectOfType<Game>().BreakBallByHammer(this);
        }
    }

    /// <summary>
    /// An argNumber of 0 means a random number from Game.RandomizeNumber; isColorful lets a ball
    /// start as a wildcard.
    /// </summary>
    public void Init(int argNumber = 0, bool isColorful = false)
    {
        m_IsColorful = isColorful;

        if (argNumber == 0)
            number = Game.RandomizeNumber();
        else
            number = argNumber;

        GetComponentInChildren<Text>().text = number.ToString();

        Sprite sprite = FindObjectOfType<GameSettings>().GetSpriteByNumber(number);
        ballSpriteRenderer.sprite = sprite;

        // The collider is created here and StartFall later enables it, so Init must run before
        // StartFall.
        m_Collider = ballSpriteRenderer.gameObject.AddComponent<SphereCollider>();
        m_Collider.material = FindObjectOfType<GameSettings>().physicMaterial;

        CalcPower();

        //shadow scale
        float ballWidth = ballSpriteRenderer.sprite.rect.width;
        float shadowWidth = shadownSpriteRenderer.sprite.rect.width;
        //对比度，用于控制阴影相对小球的大小
        float contrast = 1.2f;
        // The shadow is scaled so its width follows the ball's width times the contrast: a
        // 100-pixel ball over a 50-pixel shadow gives 2 × 1.2 = 2.4.
        float scale = (ballWidth / shadowWidth) * contrast;
        shadownSpriteRenderer.transform.localScale = new Vector2(scale, scale);
    }

    public void ChangeToColorfulBall()
    {
        m_IsColorful = true;
        ballSpriteRenderer.sprite = FindObjectOfType<World>().colorBallSprite;
        GetComponentInChildren<Text>().enabled = false;

        ballSpriteRenderer.GetComponent<Animation>().Play("Colorball");

        // The old collider is replaced by a new one on the sprite object after the sprite swap,
        // and the shared physic material is set on it again.
        Destroy(m_Collider);
        m_Collider = ballSpriteRenderer.gameObject.AddComponent<SphereCollider>();
        m_Collider.material = FindObjectOfType<GameSettings>().physicMaterial;

        //shadow scale
        float ballWidth = ballSpriteRenderer.sprite.rect.width;
        float shadowWidth = shadownSpriteRenderer.sprite.rect.width;
        //对比度，用于控制阴影相对小球的大小
        float contrast = 1.2f;
        float scale = (ballWidth / shadowWidth) * contrast;
        shadownSpriteRenderer.transform.localScale = new Vector2(scale, scale);
    }

    public void PlaySpawnAnimation()
    {
        ballSpriteRenderer.GetComponent<Animation>().Play();
    }

    public void StartFall()
    {
        Vector3 position = transform.position;
        // Z is reset to 0 before unfreezing, so every falling ball moves in the same plane.
        position.z = 0;
        transform.position = position;

        m_Collider.enabled = true;
        m_IsFalling = true;
        UnFreeze();
    }

    public void UnFreeze()
    {
        // Only rotation and Z stay frozen, which leaves X and Y free for gravity and collisions.
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
    }

    void CalcPower()
    {
        int tempNumber = number;
        // Halves the number until it reaches 2 and adds one to the starting 1 per step: 8 goes
        // 8→4→2, so m_Power ends at 3.
        while (tempNumber != 2)
        {
            tempNumber /= 2;
            m_Power++;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Ball otherBall = collision.gameObject.GetComponent<Ball>();

        if (otherBall != null)
        {
            if (m_IsColorful)
            {
                // A colorful ball first takes the other ball's number, so Combine sees two equal
                // numbers.
                if (otherBall.number <= 512)
                {
                    number = otherBall.number;
                    FindObjectOfType<Game>().Combine(this, otherBall, m_IsFalling);
                }
            }
            else if (number == otherBall.number)
            {
                FindObjectOfType<Game>().Combine(this, otherBall, m_IsFalling);
            }
        }

        if (m_IsFalling)
        {
            m_IsFalling = false;
            // Landing at or above the death line ends the game; landing below it spawns the next
            // ball.
            if (transform.position.y >= FindObjectOfType<World>().deathLine.transform.position.y)
            {
                FindObjectOfType<Game>().GameOver();
            }
            else
            {
                FindObjectOfType<Game>().SpawnNextBall();
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        // Touching balls are checked again on each physics step, so a pair whose numbers became
        // equal after first contact can still merge; the falling flag is always passed as false
        // here.
        if (collision.gameObject.TryGetComponent(out Ball otherBall))
        {
            if (m_IsColorful)
            {
                if (otherBall.number <= 512)
                {
                    number = otherBall.number;
                    FindObjectOfType<Game>().Combine(this, otherBall, false);
                }
            }
            else if (number == otherBall.number)
            {
                FindObjectOfType<Game>().Combine(this, otherBall, false);
            }
        }
    }
}
