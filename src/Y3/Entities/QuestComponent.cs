/*
 * Draws one quest node on the story map. CreateItem instantiates the node prefab at a fixed size
 * under a parent. SetupWithData then stores the stage's id, its outgoing links and its master
 * data, and picks the star, scenario icon, difficulty label and new-stage pointer from the quest
 * type and progress. Position gives the node's location offset by its parent.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;

namespace Y3.Entities
{
    public class QuestComponent : MonoBehaviour
    {
        [SerializeField]
        private Button background;

        [SerializeField]
        private ImageSwapper starItem;

        [SerializeField]
        private ImageSwapper scenarioItem;

        [SerializeField]
        private GameObject stageDifficultyBase;

        [SerializeField]
        private Text stageDifficultyText;

        [SerializeField]
        private Image pointer;




        private long id;

        /// <summary>
        /// Ids of the stages this node links to, as passed to SetupWithData.
        /// </summary>
        private long[] nextId;

        private AbstractMasterStageData masterData;


        public bool IsStartingPoint
        {
            get; set;
        }

        public AbstractMasterStageData MasterData
        {
            get
            {
                return masterData;
            }

            private set
            {
                masterData = value;
            }
        }
        public long Id
        {
            get { return id; }
        }

        public long[] NextId
        {
            get { return nextId; }
        }

        /// <summary>
        /// Instantiates under parent with worldPositionStays false, so the prefab keeps its local
        /// layout, then applies the standard node size.
        /// </summary>
        public static RectTransform CreateItem(RectTransform parent)
        {
            var instance = ResourceController.ResourcesLoad<RectTransform>("Layouts/Prefabs/Story/BaseQuest");

            var o = Instantiate(instance, parent, false) as RectTransform;
            o.sizeDelta = StoryConstants.QuestComponentSize;

            instance = null;

            return o;
        }

        /// <summary>
        /// Adds the parent's x offset, and by default the parent's height, to the anchored
        /// position. A node at (10, -50) in a parent 400 high at x 200 gives (210, 350).
        /// </summary>
        public Vector2 Position(bool addOffsetY = true)
        {
            var rt = (transform as RectTransform);
            var prt = (transform.parent.transform as RectTransform);

            Vector2 pos = rt.anchoredPosition;

            if (addOffsetY)
                pos.y += prt.sizeDelta.y;

            pos.x += prt.anchoredPosition.x;

            return pos;
        }

        public void SetupWithData(AbstractMasterStageData master, StageData data, long[] nextLink, bool isNew)
        {
            this.id = master.ID();
            this.nextId = nextLink;
            this.masterData = master;


            // Locked stages tint the scenario icon grey.
            if (data.locked)
            {
                scenarioItem.color = Color.grey;
            }

            stageDifficultyBase.SetActive(false);

            // Only the event difficulty types have their own case. Every other type goes to the
            // inner switch, which handles Daily, Battle and Boss and leaves the icons of any other
            // type unchanged.
            switch (master.QuestType)
            {
                default:
                    switch (master.QuestType)
                    {
                        case StoryConstants.StoryType.Daily:
                            starItem.gameObject.SetActive(false);

                            // Daily nodes hide the star and use scenario index 0 once finished, 3
                            // before that.
                            if (data.finish)
                                scenarioItem.SetIndex(0);
                            else
                                scenarioItem.SetIndex(3);
                            break;

                        case StoryConstants.StoryType.Battle:
                        case StoryConstants.StoryType.Boss:
                            starItem.gameObject.SetActive(data.finish);

                            // The star sprite index is the star count minus one, so three stars
                            // select index 2.
                            if (data.finish)
                                starItem.SetIndex(data.StarCount() - 1);

                            if (master.QuestType == StoryConstants.StoryType.Boss)
                                scenarioItem.SetIndex(2);
                            else
                                scenarioItem.SetIndex(1);
                            break;
                    }
                    break;

                case StoryConstants.StoryType.EventDifficutlyType1:
                case StoryConstants.StoryType.EventDifficutlyType2:
                case StoryConstants.StoryType.EventDifficutlyType3:
                case StoryConstants.StoryType.EventDifficutlyType4:
                case StoryConstants.StoryType.EventDifficutlyType5:
                case StoryConstants.StoryType.EventDifficutlyType6:
                case StoryConstants.StoryType.EventDifficutlyType7:
                case StoryConstants.StoryType.EventDifficutlyType8:
                    starItem.gameObject.SetActive(data.finish);

                    if (data.finish)
                        starItem.SetIndex(data.StarCount() - 1);

                    scenarioItem.SetIndex(1);

                    stageDifficultyBase.SetActive(true);

                    // The label text comes from the key "Stage_" followed by the quest type.
                    ConvertUtil.SetText(stageDifficultyText, ConvertUtil.ToY3Str("Stage_" + master.QuestType), string.Empty);

                    break;
            }

            pointer.gameObject.SetActive(isNew);
            // The pointer flips 180 degrees around Y and back every second, with no end. The tween
            // runs even while the pointer is hidden.
            pointer.rectTransform.DORotate(new Vector3(0f, 180f, 0f), 1).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
