/*
 * Runs a swipe-driven carousel for picking a ball character. Every prefab is instantiated side by
 * side under one anchor, and moving the anchor brings the chosen ball to the same screen spot,
 * enlarged to 1.2. On enable, three coroutines form a loop: WaitInput waits for a press outside
 * the NGUI UI, SelectDirection turns a horizontal drag into a step of one, and MoveToPoint slides
 * and rescales, refreshes the labels and starts WaitInput again. The play button either buys a
 * locked ball with coins or equips an unlocked one and returns to the menu, and data is saved
 * after either.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallPanel : MonoBehaviour
{
    public List<BallChar> playerBallPrefabs;

    public Transform characterAnchor;

    private Vector3 pressMousePos = new Vector3();

    public UILabel characterName;
    public GameObject playButton;
    public GameObject adsButton;
    public UILabel priceLabel;
    public GameObject playIcon;
    public UILabel countLabel;

    public GameObject unLockEffect;
    public GameObject unlockAnchor;
    public GameObject lockAnchor;

    public UISlider scaleProgressBar;
    public UISlider powerProgressBar;

    private List<BallChar> playerBalls;
    private List<Vector3> points;
    private BallChar selectPlayerBall;
    /// <summary>
    /// indexSelect is the ball shown or being moved to, and latestIndexSelect is the one last
    /// settled, whose scale shrinks back during a move.
    /// </summary>
    private int indexSelect;
    private int latestIndexSelect;

    /// <summary>
    /// Divisors that map a ball's scale and shown power onto the 0–1 sliders.
    /// </summary>
    private float scaleMax = 3;
    private float powerMax = 100;
    private float charGap = 10;

    private void Awake()
    {
        playerBalls = new List<BallChar>();
        points = new List<Vector3>();
        characterAnchor.position = new Vector3(201.4f, 202.5f, -10f);
        for (int i = 0; i < playerBallPrefabs.Count; i++)
        {
            BallChar character = Instantiate(playerBallPrefabs[i]);
            character.transform.parent = characterAnchor;
            character.transform.localPosition = new Vector3(i * charGap, 0, 0);
            // The anchor x for ball i is 201.4 - 10i, which cancels the child's local offset of
            // 10i. For example, ball 2 sits at local 20 under an anchor at 181.4, so it lands at
            // 201.4 when the anchor is unscaled.
            points.Add(new Vector3(-i * charGap + 200 + 1.4f, 202.5f, -10));
            playerBalls.Add(character);
            // Starts on the ball matching mCurrentBallId; with no match, indexSelect keeps 0.
            if (GameManager.mCurrentBallId.Equals(character.id))
            {
                indexSelect = i;
            }
        }
        selectPlayerBall = playerBalls[indexSelect];
    }

    void OnEnable()
    {
        unLockEffect.SetActive(false);
        GameManager.Instance.SwitchOnGameLight(GameLightType.TypeBall);
        characterAnchor.gameObject.SetActive(true);

        // Resets scales and position on every open, because deactivating the panel stops any
        // running move coroutine midway.
        for (int i = 0; i < playerBalls.Count; i++)
        {
            if (GameManager.mCurrentBallId.Equals(playerBalls[i].id))
            {
                indexSelect = i;
                playerBalls[i].gameObject.transform.localScale = Vector3.one * 1.2f;
            }
            else
            {
                playerBalls[i].gameObject.transform.localScale = Vector3.one * 1f;
            }
        }
        characterAnchor.position = points[indexSelect];
        latestIndexSelect = indexSelect;

        UpdateCharacters();
        ChangeUIState();

        // Disabling the GameObject stops this loop, so each open starts one fresh chain.
        StartCoroutine(WaitInput());
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdateCharacters()
    {
        for (int i = 0; i < playerBalls.Count; i++)
        {
            BallChar c = playerBalls[i];
            // Unlock state is read as text: only a stored value whose string form is "True"
            // unlocks the ball.
            if (GameManager.Instance.ballCharData[c.id].ToString().Equals("True"))
            {
                c.isLock = false;
            }
            else
            {
                c.isLock = true;
            }
            c.UpdateCharacter();
        }
    }

    private void OnDisable()
    {
        if (unLockEffect)
        {
            unLockEffect.SetActive(false);
        }

        if (characterAnchor)
        {
            characterAnchor.gameObject.SetActive(false);
        }
        CancelInvoke("SetDisableEffect");
    }

    IEnumerator WaitInput()
    {
        bool input = false;
        while (!input)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Presses over an NGUI widget are ignored, so tapping a button does not also start
                // a swipe.
                if (UICamera.hoveredObject == null)
                {
                    pressMousePos = Input.mousePosition;
                    input = true;
                }
            }
            yield return 0;
        }
        StartCoroutine(SelectDirection());
    }

    IEnumerator SelectDirection()
    {
        bool input = false;
        while (!input)
        {

            // Dragging left more than 40 pixels moves to the next ball and dragging right moves to
            // the previous one, with the index clamped to the list ends. Releasing before either
            // threshold ends the swipe with the index unchanged.
            if ((Input.mousePosition.x - pressMousePos.x) < -40)
            {
                indexSelect += 1;
                if (indexSelect >= playerBalls.Count - 1)
                {
                    indexSelect = playerBalls.Count - 1;
                }
                input = true;
            }

            if ((Input.mousePosition.x - pressMousePos.x) > 40)
            {
                indexSelect -= 1;
                if (indexSelect <= 0)
                {
                    indexSelect = 0;
                }
                input = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                input = true;
            }

            yield return 0;
        }

        StartCoroutine(MoveToPoint());
    }

    IEnumerator MoveToPoint()
    {
        // Each frame covers a share of 10 × deltaTime of the remaining gap, so the motion slows
        // near the end; the loop stops within 0.01 and then snaps exactly into place.
        while (Vector3.Distance(characterAnchor.position, points[indexSelect]) > 0.01f)
        {
            characterAnchor.position = Vector3.Lerp(characterAnchor.position, points[indexSelect], 10 * Time.deltaTime);

            playerBalls[latestIndexSelect].gameObject.transform.localScale = Vector3.Lerp(playerBalls[latestIndexSelect].gameObject.transform.localScale, Vector3.one * 1, 10 * Time.deltaTime);
            playerBalls[indexSelect].gameObject.transform.localScale = Vector3.Lerp(playerBalls[indexSelect].gameObject.transform.localScale, Vector3.one * 1.2f, 10 * Time.deltaTime);

            yield return 0;
        }

        characterAnchor.position = points[indexSelect];
        latestIndexSelect = indexSelect;

        ChangeUIState();

        SoundManager.Instance.PlaySoundByType(GameSoundType.UIScrollTap);

        StartCoroutine(WaitInput());
    }

    private void ChangeUIState()
    {
        characterName.text = Language.Get(playerBallPrefabs[indexSelect].name, true);

        countLabel.text = GameManager.Instance.GetUnlockBallNum() + "/" + playerBallPrefabs.Count;
        unlockAnchor.SetActive(false);
        lockAnchor.SetActive(false);
        if (playerBalls[indexSelect].isLock)
        {
            setCharactersPrice();

            lockAnchor.gameObject.SetActive(true);
            priceLabel.text = (playerBalls[indexSelect].priceFormat);
        }
        else
        {
            unlockAnchor.SetActive(true);
        }


        // With a video ad available, the play and ad buttons sit side by side at x ±110; otherwise
        // the play button is centred.
        if (SDKManager.Instance.CanPlayVideoAd())
        {
            adsButton.SetActive(true);
            playButton.transform.localPosition = new Vector3(-110, 72, 0);
            adsButton.transform.localPosition = new Vector3(110, 72, 0);
        }
        else
        {
            adsButton.SetActive(false);
            playButton.transform.localPosition = new Vector3(0, 72, 0);
        }

        // Example: an mBallScale of 1.5 fills half of the scale bar, and a shown power of 40 fills
        // 0.4 of the power bar.
        scaleProgressBar.sliderValue = playerBalls[indexSelect].mBallScale / scaleMax;
        powerProgressBar.sliderValue = (float)playerBalls[indexSelect].mShowPower / powerMax;
    }

    public void CharacterSel()
    {
        if (playerBalls[indexSelect].isLock)
        {
            // The price text is parsed as a coin amount; with too few coins the method returns
            // before saving.
            if (GameManager.Coin >= int.Parse(playerBalls[indexSelect].priceFormat))
            {
                GameManager.Instance.UpdateCoin(-int.Parse(playerBalls[indexSelect].priceFormat));
                // PurchaseOK keeps only the last two characters of its argument, so the ball id
                // itself can be passed.
                PurchaseOK(playerBalls[indexSelect].id);
            }
            else
            {
                return;
            }
        }
        else
        {
            // Picking the ball already in use just returns to the menu; picking a different one
            // also sets the current id and rebuilds the player.
            if (GameManager.mCurrentBallId.Equals(playerBalls[indexSelect].id))
            {
                this.gameObject.SetActive(false);
                GameManager.Instance.menuPanel.Show();
                CameraManager.Instance.ChangeToCameraMenu();
            }
            else
            {
                GameManager.mCurrentBallId = playerBalls[indexSelect].id;
                this.gameObject.SetActive(false);
                GameManager.Instance.menuPanel.Show();
                CameraManager.Instance.ChangeToCameraMenu();
                GameManager.Instance.InitPlayer();
            }
        }
        GameManager.Instance.SaveData();
    }

    public void RestoreOK(string iapId)
    {
        // The last two characters of a store product id name the ball, so an id ending in "07"
        // unlocks ball "07".
        string id = iapId.Substring(iapId.Length - 2, 2);
        GameManager.Instance.UnLockBallById(id);
        ChangeUIState();
    }

    public void setCharactersPrice()
    {
        Hashtable table = SDKManager.Instance.GetAllProductPrice();

        if (table == null || table.Count <= 0)
        {
            return;
        }

        for (int j = 0; j < playerBalls.Count; j++)
        {
            BallChar charData = playerBalls[j];
            // Only products present in the table replace a ball's priceFormat; an empty or missing
            // table leaves all prices as they were.
            string key = "com.meltavik.smashytown.car" + charData.id;
            if (table[key] != null)
                charData.priceFormat = table[key].ToString();
        }
    }

    /// <summary>
    /// 解锁角色
    /// </summary>
    /// <param name="iapId"></param>
    public void PurchaseOK(string iapId)
    {
        string id = iapId.Substring(iapId.Length - 2, 2);
        GameManager.Instance.UnLockBallById(id);
        SoundManager.Instance.PlaySoundByType(GameSoundType.UIGachaResult);
        if (unLockEffect)
        {
            unLockEffect.SetActive(true);
            // The unlock effect hides itself after 3 seconds; OnDisable cancels this call and
            // hides the effect at once.
            Invoke("SetDisableEffect", 3f);
        }
        playerBalls[indexSelect].SpeedUp();
        UpdateCharacters();
        ChangeUIState();
    }

    private void SetDisableEffect()
    {
        if (unLockEffect)
        {
            unLockEffect.SetActive(false);
        }
    }

    private void ButtonAds()
    {
        // Private, but SendMessage can still call it by name. The analytics event is logged even
        // when no ad can play.
        SDKManager.Instance.UmengGameEvent("PlayAdsInBallPanel");
        if (SDKManager.Instance.CanPlayVideoAd())
            SDKManager.Instance.PlayVideoAd(4);
    }

    public void PlayAdsSuccess()
    {
        GameManager.Instance.UpdateCoin(200);
    }

    private void ButtonClose()
    {
        this.gameObject.SetActive(false);
        GameManager.Instance.menuPanel.Show();
        CameraManager.Instance.ChangeToCameraMenu();
    }
}
