/*
 * Runs a character-select screen. Awake spawns one Character per prefab into rows under
 * characterAnchor and records, for each one, the anchor position that brings it to the front.
 * OnEnable selects the current character and starts an endless coroutine chain of WaitInput,
 * SelectDirection and MoveToPoint that turns horizontal drags into selection changes. After each
 * move, ChangeUIState redraws the name, counts, lock state, prices and stat bars for indexSelect.
 * Unlocking goes through a store purchase, spent keys or a count of watched ads; each ends in
 * GameManager unlock calls followed by UpdateCharacters and ChangeUIState, so lock flags are
 * re-read before the UI redraws.
 */
using ArabicSupport;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterPanel : MonoBehaviour
{
    /// <summary>
    /// Source prefabs. Their order fixes each character's index, row and anchor point, and their
    /// Count is the denominator of the unlocked counter.
    /// </summary>
    public List<Character> playerPrefabs;
    public Transform characterAnchor;
    public Transform characterAnchorWorld;
    Vector3 pressMousePos;

    public UILabel characterName;
    public GameObject commonBuyAnchor;
    public GameObject adsOnlyBuyAnchor;
    public GameObject keyOnlyBuyAnchor;

    public UILabel adsOnlyPriceLabel;
    public UILabel keyOnlyPriceLabel;

    public GameObject adsButton;
    public GameObject priceButton;

    public UILabel adsPriceLabel;
    public UILabel keyPriceLabel;
    public UILabel priceLabel;
    public GameObject playIcon;
    public UILabel countLabel;

    public GameObject unLockEffect;

    public GameObject lockAnchor;
    public GameObject unlockAnchor;
    public GameObject kuangPrefab;
    public GameObject purchaseTipMsg;

    public UISlider bloodProgressBar;
    public UISlider powerProgressBar;
    public UISlider speedProgressBar;
    /// <summary>
    /// Spawned instances, index-aligned with playerPrefabs and points.
    /// </summary>
    List<Character> players;
    /// <summary>
    /// points[i] is the characterAnchor world position that puts character i in view; MoveToPoint
    /// glides the anchor toward it.
    /// </summary>
    List<Vector3> points;

    /// <summary>
    /// Index of the shown character. latestIndexSelect keeps the one shown before the last move so
    /// its scale can shrink back.
    /// </summary>
    int indexSelect;
    int latestIndexSelect;
    /// <summary>
    /// Selection marker instance, parented under characterAnchorWorld and moved onto the selected
    /// character.
    /// </summary>
    GameObject kuang;

    /// <summary>
    /// A stat equal to its maximum fills its slider completely; for example, healthMax 175 gives
    /// 175/350 = 0.5.
    /// </summary>
    float bloodMax = 350;
    float powerMax = 350;
    float speedMax = 15f;

    /// <summary>
    /// Spacing along x between neighbouring characters in a row.
    /// </summary>
    float charGap = 6;
    void Awake()
    {
        players = new List<Character>();
        points = new List<Vector3>();
        characterAnchor.localPosition = new Vector3(0,0,5);
        characterAnchorWorld.localPosition = new Vector3(-2,0, -5);
        kuang = Instantiate(kuangPrefab);
        kuang.transform.parent = characterAnchorWorld;

        // Characters are laid out eight per row: indices 0-7 at z 0, 8-15 at z 24, and 16 and up
        // at z 48. Each point negates the local x offset around 402, and its z drops as the row z
        // rises, so moving the anchor there cancels the offset. For example, i = 10 sits at local
        // (12, 0, 24) with point (390, 400, -19).
        for (int i = 0; i < playerPrefabs.Count; i++)
        {
            Character c = Instantiate(playerPrefabs[i]);
            c.transform.parent = characterAnchor;
            if (i >= 16)
            {
                c.transform.localPosition = new Vector3((i - 16) * charGap, 0, 48);
                points.Add(new Vector3((0 - i + 16) * charGap + 402, 400, -43));
            }
            else if (i >= 8)
            {
                c.transform.localPosition = new Vector3((i - 8) * charGap, 0, 24);
                points.Add(new Vector3((0 - i + 8) * charGap + 402, 400, -19));
            }
            else
            {
                c.transform.localPosition = new Vector3((i - 0) * charGap, 0, 0);
                points.Add(new Vector3((0 - i + 0) * charGap + 402, 400, 5));
            }
            players.Add(c);

            // indexSelect stays 0 if no character matches mCurrentCharId.
            if (GameManager.mCurrentCharId.Equals(c.id))
            {
                indexSelect = i;
            }
        }
        kuang.transform.position = points[indexSelect];
    }

    void OnEnable()
    {
        unLockEffect.SetActive(false);
        GameManager.Instance.SwitchOnGameLight(GameLightType.TypeCharacter);

        characterAnchor.gameObject.SetActive(true);
        characterAnchorWorld.gameObject.SetActive(true);
        // The current character is shown at full scale and the rest at 0.9, matching the scales
        // MoveToPoint tweens toward.
        for (int i = 0; i < players.Count; i++)
        {
            if (GameManager.mCurrentCharId.Equals(players[i].id))
            {
                indexSelect = i;
                players[i].gameObject.transform.localScale = Vector3.one * 1;
            }
            else
            {
                players[i].gameObject.transform.localScale = Vector3.one * 0.9f;
            }
        }
        
        // Snaps the anchor without animating, so the panel opens already on the current character.
        characterAnchor.position = points[indexSelect];
        latestIndexSelect = indexSelect;
        kuang.transform.position = points[indexSelect];

        UpdateCharacters();
        ChangeUIState();
        // Deactivating the object stops its coroutines, so each enable restarts the input chain
        // here.
        StartCoroutine(WaitInput());
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void UpdateCharacters()
    {
        // A character is unlocked only when its characterData entry prints as "True"; any other
        // value locks it.
        for (int i = 0; i < players.Count; i++)
        {
            Character c = players[i];
            if (GameManager.Instance.characterData[c.id].ToString().Equals("True"))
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

    /// <summary>
    /// Hides the anchors and cancels a pending SetDisableEffect so the effect is not toggled after
    /// the panel closes. The Unity bool checks skip references that are unassigned or destroyed.
    /// </summary>
    void OnDisable()
    {
        if (unLockEffect)
        {
            unLockEffect.SetActive(false);
        }
        if (characterAnchor)
        {
            characterAnchor.gameObject.SetActive(false);
        }
        if (characterAnchorWorld)
        {
            characterAnchorWorld.gameObject.SetActive(false);
        }
        CancelInvoke("SetDisableEffect");
    }
    void Update()
    {

    }

    /// <summary>
    /// Waits frame by frame for a left press while UICamera.hoveredObject is null, meaning the
    /// press is not over an NGUI widget. It then stores the press position and hands off to
    /// SelectDirection.
    /// </summary>
    IEnumerator WaitInput()
    {
        bool input = false;
        while (!input)
        {
            if (Input.GetMouseButtonDown(0) && UICamera.hoveredObject == null)
            {
                pressMousePos = Input.mousePosition;
                input = true;
            }
            yield return 0;
        }
        StartCoroutine(SelectDirection());
    }
    /// <summary>
    /// Ends on the first frame the pointer is more than 40 pixels from the press, or when the
    /// button is released. A drag left advances indexSelect, wrapping past the last character to 0
    /// (with 20 characters, 19 becomes 0); a drag right decrements but stops at 0. A release
    /// without such a drag leaves indexSelect unchanged, yet MoveToPoint still runs.
    /// </summary>
    IEnumerator SelectDirection()
    {
        bool input = false;
        while (!input)
        {
            if (Input.mousePosition.x - pressMousePos.x < -40)
            {
                indexSelect++;
                if (indexSelect >= players.Count - 1)
                {
                    if (indexSelect > players.Count - 1)
                    {
                        indexSelect = 0;
                    }
                }
                input = true;
            }

            if (Input.mousePosition.x - pressMousePos.x > 40)
            {
                indexSelect--;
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
        // Each frame moves the anchor and scales by a fraction 10*Time.deltaTime of the remaining
        // gap, about 0.17 at 60 fps, so the motion eases out. The loop ends within 0.01 units and
        // the position is then snapped.
        while (Vector3.Distance(characterAnchor.position, points[indexSelect]) > 0.01f)
        {
            characterAnchor.position = Vector3.Lerp(characterAnchor.position, points[indexSelect],10*Time.deltaTime);
            players[latestIndexSelect].gameObject.transform.localScale = Vector3.Lerp(players[latestIndexSelect].gameObject.transform.localScale, Vector3.one * 0.9f, 10 * Time.deltaTime);
            players[indexSelect].gameObject.transform.localScale = Vector3.Lerp(players[indexSelect].gameObject.transform.localScale, Vector3.one * 1, 10 * Time.deltaTime);
            yield return 0;
        }
        characterAnchor.position = points[indexSelect];
        // The new index becomes latestIndexSelect only on arrival, so the next move shrinks this
        // character.
        latestIndexSelect = indexSelect;
        ChangeUIState();
        SoundManager.Instance.PlaySoundByType(GameSoundType.UIScrollTap);
        // Restarting the input wait closes the loop.
        StartCoroutine(WaitInput());
    }
    /// <summary>
    /// 切换
    /// </summary>
    void ChangeUIState()
    {
        characterName.text = Language.Get("LABEL_CHARACTER", true);
        countLabel.text = GameManager.Instance.GetUnlockCharacterNum() + "/" + playerPrefabs.Count;

        playIcon.SetActive(false);
        priceLabel.gameObject.SetActive(false);

        // For a locked character, commonBuyAnchor shows only when the character is neither
        // ads-only nor key-only, so one buy anchor is active unless both flags are set.
        if (players[indexSelect].isLock)
        {
            // Refreshes store prices before priceLabel reads priceFormat.
            setCharactersPrice();
            commonBuyAnchor.SetActive(!players[indexSelect].IsOnlyAds && !players[indexSelect].IsOnlyKey);
            adsOnlyBuyAnchor.SetActive(players[indexSelect].IsOnlyAds);
            keyOnlyBuyAnchor.SetActive(players[indexSelect].IsOnlyKey);
            priceLabel.gameObject.SetActive(true);
            priceLabel.text = players[indexSelect].priceFormat;
            keyOnlyPriceLabel.text = players[indexSelect].keyPrice.ToString();
            keyPriceLabel.text = players[indexSelect].keyPrice.ToString();
            lockAnchor.SetActive(true);
            unlockAnchor.SetActive(false);

            // Shows the ads still needed: AdsPrice 3 with 1 watched gives 2.
            adsOnlyPriceLabel.text = string.Empty + (players[indexSelect].AdsPrice - GameManager.Instance.GetCharacterAdsNumById(players[indexSelect].id));
            adsPriceLabel.text = string.Empty + (players[indexSelect].AdsPrice - GameManager.Instance.GetCharacterAdsNumById(players[indexSelect].id));

            // The ad button and the price button are mutually exclusive, chosen by IsAdsSell.
            adsButton.SetActive(players[indexSelect].IsAdsSell);
            priceButton.SetActive(!players[indexSelect].IsAdsSell);
        }
        else
        {
            playIcon.SetActive(true);
            lockAnchor.SetActive(false);
            unlockAnchor.SetActive(true);
        }
        // The marker follows the character's own position rather than points, which hold anchor
        // positions.
        kuang.transform.position = players[indexSelect].transform.position;

        // A non-zero "meltavik_vip" preference hides purchaseTipMsg; this method never re-enables
        // it.
        if (PlayerPrefs.GetInt("meltavik_vip", 0) > 0)
        {
            purchaseTipMsg.SetActive(false);
        }

        PlayerCtrl pc = GameManager.Instance.GetPlayerDataByID(players[indexSelect].id);
        bloodProgressBar.sliderValue = pc.healthMax / bloodMax;
        powerProgressBar.sliderValue = pc.powerMax / powerMax;
        speedProgressBar.sliderValue = pc.runSpeed / speedMax;

    }

    /// <summary>
    /// For a locked character, starts a store purchase only when a formatted price is known,
    /// connecting the game service first if needed. For an unlocked one, choosing the
    /// already-current character returns to the menu, while a different one becomes mCurrentCharId
    /// and resets the game to the home scene. Data is saved in every case.
    /// </summary>
    public void CharacterSel()
    {
        if (players[indexSelect].isLock)
        {
            if (!players[indexSelect].priceFormat.Equals(string.Empty))
            {
                if (!SDKManager.Instance.GameServerIsConnected())
                {
                    SDKManager.Instance.GameCenterConnect();
                }
                SDKManager.Instance.Purchase("com.jalvano.smashzombietown.car" + players[indexSelect].id, true, 0);
            }
        }
        else
        {
            if (GameManager.mCurrentCharId.Equals(players[indexSelect].id))
            {
                gameObject.SetActive(false);
                GameManager.Instance.menuPanel.Show();
                CameraManager.Instance.ChangeToCameraMenu();
            }
            else
            {
                GameManager.mCurrentCharId = players[indexSelect].id;
                GameManager.mLoadSceneType = LoadSceneType.TypeHome;
                GameManager.Instance.GameReset();

            }
        }
        GameManager.Instance.SaveData();
    }

    /// <summary>
    /// Asks SDKManager for video ad 5 only when one can play.
    /// </summary>
    void ButtonAds()
    {
        if (SDKManager.Instance.CanPlayVideoAd())
        {
            SDKManager.Instance.PlayVideoAd(5);
        }
    }
    /// <summary>
    /// Counts one watched ad toward the selected character. When the count reaches AdsPrice (for
    /// example, the third of 3), the character is unlocked, the effect shows for 3 seconds and
    /// SpeedUp runs. UpdateCharacters then re-reads lock state before ChangeUIState redraws.
    /// </summary>
    public void PlayAdsSuccess()
    {
        GameManager.Instance.AddCharacterAdsNumById(players[indexSelect].id);
        if (GameManager.Instance.GetCharacterAdsNumById(players[indexSelect].id) >= players[indexSelect].AdsPrice)
        {
            SoundManager.Instance.PlaySoundByType(GameSoundType.UIGachaResult);
            GameManager.Instance.UnLockCharacterById(players[indexSelect].id);
            if (unLockEffect)
            {
                unLockEffect.SetActive(true);
                Invoke("SetDisableEffect", 3);
            }
            players[indexSelect].SpeedUp();
        }
        UpdateCharacters();
        ChangeUIState();
    }
    /// <summary>
    /// Takes the last three characters of iapId, so it needs an id at least three long. An id
    /// ending in "ads" only sets the VIP preference; any other id sets it and also unlocks the
    /// character whose id is that suffix.
    /// </summary>
    public void RestoreOK(string iapId)
    {
        string result = iapId.Substring(iapId.Length - 3, 3);
        if (result.Equals("ads"))
        {
            PlayerPrefs.SetInt("meltavik_vip", 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetInt("meltavik_vip", 1);
            PlayerPrefs.Save();
            GameManager.Instance.UnLockCharacterById(result);
            // The car list is built when the garage first opens; a closed garage redraws on open.
            if (gameObject.activeInHierarchy)
            {
                ChangeUIState();
            }
        }
    }

    public void setCharactersPrice()
    {
        // A null or empty price table leaves every priceFormat as it was; otherwise only
        // characters with an entry are updated.
        Hashtable list = SDKManager.Instance.GetAllProductPrice();
        if (list == null || list.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < players.Count; i++)
        {
            Character c = players[i];
            string productId = "com.jalvano.smashzombietown.car" + c.id;
            if (list[productId] != null)
            {
                c.priceFormat = list[productId].ToString();
            }
        }
    }
    /// <summary>
    /// The character id is the last three characters of iapId; ButtonKeyBuy passes a bare character
    /// id, which resolves to its own last three characters. Unlike PlayAdsSuccess, the unlock here
    /// is unconditional.
    /// </summary>
    public void PurchaseOK(string iapId)
    {
        string result = iapId.Substring(iapId.Length - 3, 3);
        GameManager.Instance.UnLockCharacterById(result);
        SoundManager.Instance.PlaySoundByType(GameSoundType.UIGachaResult);
        if (unLockEffect)
        {
            unLockEffect.SetActive(true);
            Invoke("SetDisableEffect", 3);
        }
        players[indexSelect].SpeedUp();
        UpdateCharacters();
        ChangeUIState();
    }

    void SetDisableEffect()
    {
        if (unLockEffect)
        {
            unLockEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Without enough keys nothing happens; otherwise keyPrice is deducted and PurchaseOK performs
    /// the unlock and refresh.
    /// </summary>
    void ButtonKeyBuy()
    {
        if (GameManager.Key < players[indexSelect].keyPrice)
        {
            return;
        }
        GameManager.Instance.UpdateKey(-players[indexSelect].keyPrice);
        PurchaseOK(players[indexSelect].id);
    }
    /// <summary>
    /// Returns to the menu without calling SaveData, unlike CharacterSel.
    /// </summary>
    void ButtonClose()
    {
        gameObject.SetActive(false);
        GameManager.Instance.menuPanel.Show();
        CameraManager.Instance.ChangeToCameraMenu();
    }
}
