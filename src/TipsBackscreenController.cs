/*
 * Controls one tips slide that shows a character sprite, name and message, with word objects
 * placed under its Message child. Update counts time only while the slide is top; after outTime
 * seconds the slide moves itself out, stops the gyuki controller and asks the parent
 * TipsBackscreenManager for the next slide. When a move finishes, a slide that was not top becomes
 * top, and one that was already top destroys itself. The word colliders are switched off for the
 * length of each move.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipsBackscreenController : MonoBehaviour
{
    [SerializeField] private GameObject gyuki;
    [SerializeField] private Image character;
    [SerializeField] private Text name;
    [SerializeField] private Text message;
    [SerializeField] private float outTime = 30f;
    /// <summary>
    /// Default value for a slide placed in the scene; slides created by the manager get theirs from
    /// SetInfo.
    /// </summary>
    [SerializeField] private long characterID = 1;

    /// <summary>
    /// Seconds counted while the slide is top; reset to 0 when it leaves.
    /// </summary>
    private float elapsedTime;
    private bool top;

    private void Start()
    {
        // 対象SDキャラを表示
        string path = string.Format("{0:00}{1}_sd_01", characterID, SDCharacterName.GetCharacterShortName(characterID));
        // The ID is zero-padded to two digits: ID 7 builds "07" + short name + "_sd_01" under
        // Textures/SDCharacter.
        character.sprite = Resources.Load<Sprite>("Textures/SDCharacter/" + path);
        character.transform.localPosition = TipsTextData.GetPosition(characterID, TipsTextData.PosType.ImagePos);
        // 対象キャラの名前を表示
        name.text = TipsTextData.GetCharacterName(characterID);
        name.transform.localPosition = TipsTextData.GetPosition(characterID, TipsTextData.PosType.NamePos);
        // 対象キャラの文章を表示
        message.text = TipsTextData.GetChacatrerMessage(characterID);
        message.transform.localPosition = TipsTextData.GetPosition(characterID, TipsTextData.PosType.MessagePos);
    }

	private void Update ()
    {
        if (top == true)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= outTime)
            {
                elapsedTime = 0;
                Slide();
                // The manager gives every slide it creates its own gyuki object.
                gyuki.GetComponent<DownloadGyukiController>().Stop();
                // Requires the slide's parent to carry a TipsBackscreenManager.
                transform.parent.GetComponent<TipsBackscreenManager>().SlideNext();
            }
        }
    }

    public void Slide()
    {
        Vector3 toPosition = GetComponent<RectTransform>().localPosition;
        // The leaving slide and the incoming slide both move by this fixed offset, in the same
        // one-second tween.
        toPosition.x -= 2000;
        GetComponent<RectTransform>().transform.DOLocalMove(toPosition, 1.0f).OnStart(OnStart).OnComplete(OnComplete);
    }

    private void OnStart()
    {
        // Word colliders stay off while the slide moves and are turned back on once it stops.
        SetJerkyCollision(false);
    }

    private void OnComplete()
    {
        SetJerkyCollision(true);
        if (top == false)
        {
            top = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// ジャーキーの当たり判定の有効無効化
    /// </summary>
    /// <param name="enable"></param>
    private void SetJerkyCollision(bool enable)
    {
        // Looks up the child named Message and toggles the Collider2D on each of its direct
        // children; children without one are skipped.
        Transform Message = transform.FindChild("Message");
        foreach (Transform word in Message)
        {
            Collider2D collider = word.GetComponent<Collider2D>();
            if (collider) { collider.enabled = enable; }
        }
    }

    public void Top() { top = true; }

    /// <summary>
    /// Called by the manager right after Instantiate, so Start, which runs later, uses these
    /// references and this ID.
    /// </summary>
    public void SetInfo(GameObject gyuki ,long characterID ,Image character ,Text name ,Text message )
    {
        this.gyuki = gyuki;
        this.characterID = characterID;
        this.character = character;
        this.name = name;
        this.message = message;
    }

    /// <summary>
    /// Read by the manager to pick the next character ID.
    /// </summary>
    public long ID { get { return characterID; } }
}
