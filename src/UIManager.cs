/*
 * Shows the state of the match: the stone count as digit sprites, and a pulsing highlight on one
 * side chosen from the stone-count parity. At the end it shows a winner banner and a sprite for
 * the reason the game ended. Other code, such as SixGoServer, sets the public win and reason flags
 * and then calls _FinCheck and WinCheck. WinCheck sets GameEnd, which the turn loop reads to stop.
 * FixedUpdate draws only once GoManager.ProcessStart is true, and after the end it fades every
 * child sprite out.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public bool WhiteWin;
    public bool BlackWin;
    public bool Draw;

    public GameObject CAMERA;
    public GameObject LeftEffect;
    public GameObject RightEffect;

    public GameObject BLACKWIN;
    public GameObject WHITEWIN;
    public GameObject FinCheck;
    public GameObject StartMark;
    public GameObject DRAW;
    public GameObject ReSetMark;

    public List<GameObject> NumberList = new List<GameObject>();
    /// <summary>
    /// Three digit renderers: index 0 shows hundreds, 1 shows tens and 2 shows ones.
    /// NumberSpriteList is indexed by the digit value.
    /// </summary>
    public List<GameObject> ShowNumOfStonesList = new List<GameObject>();
    public List<Sprite> NumberSpriteList = new List<Sprite>();

    /// <summary>
    /// Reason flags set by other code. _FinCheck picks the end sprite from them.
    /// </summary>
    public bool IsDupl;
    public bool IsSixMade;
    public bool IsTimeOut;
    public bool IsOutOfRange;
    public bool IsIndexWrong;
    public bool IsOverSix;

    public Sprite Dupl;
    public Sprite SixMade;
    public Sprite TimeOut;
    public Sprite OutOfRange;
    public Sprite IndexWrong;

    /// <summary>
    /// Direction of the pulse: true brightens the active side's effect, false dims it.
    /// </summary>
    private bool Colorchange;
    /// <summary>
    /// Set by WinCheck and read by SixGoServer.TurnLoop to stop the turn loop.
    /// </summary>
    public bool GameEnd;
    /// <summary>
    /// Makes WinCheck act only on its first call. That holds even when no result flag was set on
    /// that call.
    /// </summary>
    bool WinCheckIsDone;
    bool CloseUpMade;

    /// <summary>
    /// Set once the game ends. HideCount then counts FixedUpdate steps before the fade begins.
    /// </summary>
    bool HIDETEXT;
    int HideCount;

    // Use this for initialization
    void Start()
    {




    }

    /// <summary>
    /// Splits NumOfStones into digits. Example: 137 gives 1, 3 and 7 on renderers 0, 1 and 2; 45
    /// gives 4 and 5 on renderers 1 and 2; 7 sets only renderer 2. A count of 0 changes nothing.
    /// </summary>
    void ShowNumOfStones()
    {
        if (GoManager.Instance.NumOfStones > 0 && GoManager.Instance.NumOfStones < 10)
        {
            ShowNumOfStonesList[2].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones];
        }
        else if (GoManager.Instance.NumOfStones >= 10 && GoManager.Instance.NumOfStones < 100)
        {
            ShowNumOfStonesList[1].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones / 10];
            ShowNumOfStonesList[2].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones % 10];
        }
        else if (GoManager.Instance.NumOfStones >= 10 && GoManager.Instance.NumOfStones >= 100)
        {
            ShowNumOfStonesList[0].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones / 100];
            ShowNumOfStonesList[1].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones % 100 / 10];
            ShowNumOfStonesList[2].GetComponent<SpriteRenderer>().sprite = NumberSpriteList[GoManager.Instance.NumOfStones % 100 % 10];
        }
    }

    /// <summary>
    /// The same parity formula TurnLoop uses decides which side pulses. That side's alpha moves 5%
    /// of the way toward 1 each step until above 0.7, then toward 0 until below 0.1. The other side
    /// fades at 10% per step. After a win both are cleared at once.
    /// </summary>
    void RedEffect()
    {
        if(BlackWin == false && WhiteWin == false)
        {
            if (GoManager.Instance.PutStoneList.Count / 2 % 2 == 0)
            {
                if (Colorchange)
                {
                    LeftEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(LeftEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.05f);
                    if (LeftEffect.GetComponent<SpriteRenderer>().color.a > 0.7f)
                        Colorchange = false;
                }
                else
                {
                    LeftEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(LeftEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.05f);
                    if (LeftEffect.GetComponent<SpriteRenderer>().color.a < 0.1f)
                        Colorchange = true;
                }
                RightEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(RightEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.1f);
            }
            else
            {
                if (Colorchange)
                {
                    RightEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(RightEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.05f);
                    if (RightEffect.GetComponent<SpriteRenderer>().color.a > 0.7f)
                        Colorchange = false;
                }
                else
                {

                    RightEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(RightEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.05f);
                    if (RightEffect.GetComponent<SpriteRenderer>().color.a < 0.1f)
                        Colorchange = true;
                }
                LeftEffect.GetComponent<SpriteRenderer>().color = Color.Lerp(LeftEffect.GetComponent<SpriteRenderer>().color, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.1f);
            }
        }
        else
        {
            LeftEffect.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            RightEffect.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// Checks BlackWin first, then WhiteWin, then Draw, so only one banner shows. A draw does not
    /// call _FinCheck, so no reason sprite appears for it.
    /// </summary>
    public void WinCheck()
    {
        if(WinCheckIsDone == false)
        {
            if (BlackWin)
            {
                BLACKWIN.SetActive(true);
                _FinCheck();
                GameEnd = true;
            }
            else if (WhiteWin)
            {
                WHITEWIN.SetActive(true);
                _FinCheck();
                GameEnd = true;
            }
            else if (Draw)
            {
                DRAW.SetActive(true);
                GameEnd = true;
            }
            if (!HIDETEXT)
            {
                HIDETEXT = true;
            }
            WinCheckIsDone = true;
        }
        
    }

    /// <summary>
    /// After more than 240 FixedUpdate steps, each step moves the alpha of every child sprite,
    /// banners included, 2% of the way toward 0. Each alpha therefore keeps shrinking without being
    /// set to exactly zero.
    /// </summary>
    void HideText()
    {
        if (HIDETEXT)
        {
            HideCount += 1;
            if (HideCount > 240)
            {
                SpriteRenderer[] sprites = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
     
                foreach (SpriteRenderer sprite in sprites)
                {
                    sprite.color = Color.Lerp(sprite.color, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0), 0.02f);
                }
            }
        }
    }

    /// <summary>
    /// Each true flag overwrites the sprite set by the flags before it, so with several set, the
    /// later one wins. IsIndexWrong beats IsOutOfRange, which beats IsSixMade. IsOverSix sets no
    /// sprite and only turns on the stone effects.
    /// </summary>
    public void _FinCheck()
    {
        FinCheck.SetActive(true);
        ReSetMark.SetActive(true);
        if (IsDupl)
            FinCheck.GetComponent<SpriteRenderer>().sprite = Dupl;
        if (IsTimeOut)
            FinCheck.GetComponent<SpriteRenderer>().sprite = TimeOut;
        if (IsSixMade)
        {
            FinCheck.GetComponent<SpriteRenderer>().sprite = SixMade;
            MadeEffect();
        }
        if (IsOverSix)
        {
            MadeEffect();
        }
        if (IsOutOfRange)
            FinCheck.GetComponent<SpriteRenderer>().sprite = OutOfRange;
        if (IsIndexWrong)
            FinCheck.GetComponent<SpriteRenderer>().sprite = IndexWrong;

        if (!HIDETEXT)
        {
            HIDETEXT = true;
            Debug.Log("TEXHIDING");
        }
    }

    /// <summary>
    /// Turns on the MadeEffect object of every stone in GoManager.NowCheckingList.
    /// </summary>
    void MadeEffect()
    {
        for (int i = 0; i < GoManager.Instance.NowCheckingList.Count; ++i)
        {
            GoManager.Instance.NowCheckingList[i].GetComponent<GoStone>().MadeEffect.SetActive(true);
        }
        CloseUpMade = true;
    }

    void Camerawork()
    {
        if(CloseUpMade)
        {

        }
    }

    /// <summary>
    /// Runs only after the O key has set GoManager.ProcessStart, so nothing is drawn or faded
    /// before the match begins.
    /// </summary>
    void FixedUpdate()
    {
        if(GoManager.Instance.ProcessStart)
        {
            ShowNumOfStones();
            HideText();
            RedEffect();
            Camerawork();
        }
        
    }
}
