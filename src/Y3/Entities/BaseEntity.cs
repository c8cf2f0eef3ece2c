/*
 * Base for server-backed entities. A static table maps each entity type to its API path, and
 * static Get, Post, Put and Delete helpers send an EntityRequest through APIClient and deserialize
 * the JSON reply into T with LitJson. Every call looks up typeof(T) in that table and uses the
 * registered path only when the request builds no URL of its own. ProcessAPIRx wraps the same flow
 * in an observable of RxResult, routing errors and timeouts to caller callbacks or to shared
 * APICallBack handlers. FromJson reads a JSON TextAsset from Resources instead.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UniRx;
using LitJson;
using biscuit;
using biscuit.Network;
using Y3.Utils;
using UnityEngine.Experimental.PlayerLoop;
using Y3.Tutorial;
using Y3.BraveSystem;
using Y3.Card;
using Y3.Gacha;
using Y3.Present;
using Y3.Friend;
using Y3.ClubActivity;
using Y3.StoryAlbum;
using Y3.Deck;
using Y3.Download;
using DRAVILOR.ClubActivity;
using DRAVILOR.Deck;
using DRAVILOR.Friend;
using DRAVILOR.Gacha;

namespace Y3.Entities
{
    /*
        所有實體物件的基底類
    */
    [Serializable]
    public abstract class BaseEntity<T> where T : class, new()
    {
        /*
            實體與網址對應設定
        */
        public static readonly Dictionary<Type, Config> configs = new Dictionary<Type, Config>()
        {
            {typeof(TutorialProgressEntity), new Config("/my/tutorial_progress", string.Empty)},
            {typeof(ArticleEntity), new Config("/articles", string.Empty)},
            {typeof(RegistrationsEntity), new Config("/registrations", string.Empty)},
            {typeof(SessionsEntity), new Config("/sessions", string.Empty)},
            {typeof(RegulationEntity), new Config("/my/regulation_version", string.Empty)},
            {typeof(HeaderEntity), new Config("/my/header", "Json/header")},
            {typeof(BannerEntity), new Config("/banners", string.Empty)},
            {typeof(AccessoryListEntity), new Config("/my/accessories", "Json/Accessory/accessory_user")},
            {typeof(AccessoryEnhancementResultEntity), new Config("/my/accessories/{0}", "Json/Accessory/accessory_effect")},

            {typeof(MenuUserTransferEntity), new Config("/my/inherited_password", "Json/Menu/transfer")},
            {typeof(InheritedExcuteEntity), new Config("/inherited_executions", string.Empty)},

            {typeof(BraveSystemListEntity), new Config("/my/brave_system/components", "Json/Strategy/brave_user")},
            {typeof(BraveSystemEnhacementEntity), new Config("/my/brave_system/components/{0}", "Json/Strategy/brave_enhance")},

            {typeof(EpisodeEntity), new Config("/my/chapters/{0}/episodes", "Json/Story/chapter")},
            {typeof(ChapterEntity), new Config("/my/chapters", "Json/Story/stage")},
            {typeof(StageEntity), new Config("/my/chapters/{0}/episodes/{1}/stages", "Json/Story/quest")},
            {typeof(GuestEntity), new Config("/my/supporters", "Json/Story/guest")},
            
            {typeof(EventChapterEntity), new Config("/special/chapters", string.Empty)},
            {typeof(EventEpisodeEntity), new Config("/special/chapters/{0}/episodes", string.Empty)},
            {typeof(EventStageEntity), new Config("/special/chapters/{0}/episodes/{1}/stages", string.Empty)},
            {typeof(CardsEntity), new Config("/my/cards", "Json/Card/card_user")},
            {typeof(EnhancementResultEntitiy), new Config("/my/cards/{0}/enhancement", "Json/Room/enhancement_result")},
            {typeof(EvolutionCardResultEntitiy), new Config("/my/cards/{0}/evolution", "Json/Room/evolution_card_result")},

            {typeof(ShopEntity), new Config("/shops", "Json/Shop/shop")},
            {typeof(BirthdateRegistrationEntity), new Config("/my/birthdate_registration", "Json/Shop/age_authorize")},
            {typeof(IABItemStatsEntity), new Config("/my/billing_point", "Json/Shop/IAB_item_stats")},
            {typeof(StaminaRecoveryTransactionCreateEntity), new Config("/billing_point_shop/stamina_recovery/transactions", "Json/Shop/recover_stamina_create")},
            {typeof(StaminaRecoveryTransactionUpdateEntity), new Config("/billing_point_shop/stamina_recovery/transactions/{0}", "Json/Shop/recover_stamina_update")},
            { typeof(BoxCapacityTransactionCreateEntity) , new Config("/billing_point_shop/enhancement_item_capacity/transactions", "Json/Shop/box_capacity_create") },
            { typeof(BoxCapacityTransactionUpdateEntity) , new Config("/billing_point_shop/enhancement_item_capacity/transactions/{0}", "Json/Shop/box_capacity_update") },
            {typeof(ShopProductTransactionCreateEntity), new Config("/shops/{0}/products/{1}/transactions", "Json/Shop/shop_product_create")},
            {typeof(ShopProductTransactionUpdateEntity),new Config("/shops/{0}/products/{1}/transactions/{2}", "Json/Shop/shop_product_update")},
            {typeof(UpdateUserPaymentEntity), new Config("/purchase/receipts", "Json/Shop/update_user_payment")},
            { typeof(BillingItemListEntity), new Config("/platform_products", "Json/Shop/billing_item_list") },
            { typeof(BillingPointShopEntity), new Config("/billing_point_shop", string.Empty) },
            
            {typeof(GachaEntity), new Config("/gachas", "Json/Gacha/top")},
            {typeof(GachaTicketEntity), new Config("/my/gacha_tickets", "Json/Gacha/ticket")},
            {typeof(GachaTransactionCreateEntity), new Config("/gachas/{0}/lineups/{1}/transactions", "Json/Gacha/transaction_create")},
            {typeof(GachaTransactionUpdateEntity), new Config("/gachas/{0}/lineups/{1}/transactions/{2}", "Json/Gacha/transaction_update")},

            {typeof(PresentsEntity), new Config("/my/gifts", "Json/Present/presents")},
            {typeof(PresentsHistoryEntity), new Config("/my/gifts/received", string.Empty)},
            {typeof(UpdatePresentEntity), new Config("/my/gifts/{0}", "Json/Present/update_present")},
            {typeof(PresentBulkEntity),new Config("/my/gifts/bulk", string.Empty)},

            {typeof(FriendEntity), new Config("/my/fellowships", "Json/Friend/fellowships")},
            {typeof(DeleteFriendEntity), new Config("/my/fellowships/{0}", "Json/Friend/delete_fellowships")},
            {typeof(FellowRequestEntity), new Config("/my/fellow_requests", "Json/Friend/fellow_requests")},
            {typeof(UpdateFellowRequestEntity), new Config("/my/fellow_requests/{0}", "Json/Friend/fellow_requests_rejected")},
            {typeof(SendFellowRequestEntity),new Config("/users/{0}/fellow_requests", "Json/Friend/send_fellow_requests")},

            {typeof(SendableRequestEntity),new Config("/my/activity_request_sheets", "Json/ClubActivity/SendableRequest")},
            {typeof(SendedRequestEntity),new Config("/my/ordered_activity_request_sheets", "Json/ClubActivity/SendedRequestEntity")},
            {typeof(SendRequestEntity), new Config("/my/ordered_activity_request_sheets", "Json/ClubActivity/SendedRequestEntity_create")},
            {typeof(DeleteSendedRequestEntity), new Config("/my/ordered_activity_request_sheets/{0}", "Json/ClubActivity/SendedRequestEntity_delete")},
            {typeof(UpdataSendedRequestEntity), new Config("/my/ordered_activity_request_sheets/{0}", "Json/ClubActivity/SendedRequestEntity_update")},
            {typeof(ReceivableRequestEntity),new Config("/my/club/activity_requests","Json/ClubActivity/ReceivableRequest")},
            {typeof(SlotEntity),new Config("/my/club/activity_slots","Json/ClubActivity/slot")},

            {typeof(ReceivableRequestLockEntity),new Config("/my/club/activity_requests/{0}/lock","Json/ClubActivity/ReceivableRequest_lock")},

            {typeof(ChallengeEntity), new Config("/my/club/activity_challenges", string.Empty)},
            {typeof(ChallengeResultEntity), new Config("/my/club/activity_challenges/{0}/result", string.Empty)},
            {typeof(ChallengeTransactionCreateEntity), new Config("/my/club/activity_challenges/{0}/transactions", string.Empty)},
            {typeof(ChallengeTransactionUpdateEntity), new Config("/my/club/activity_challenges/{0}/transactions/{1}", string.Empty)},

            {typeof(UserInfoEntity), new Config("/users/{0}", string.Empty)},
            { typeof(ProfileEntity), new Config("/my/profile", string.Empty) },
            
            {typeof(LoginBonusEntity),new Config("/my/checkin", "Json/LoginBonus/loginbonus")},
            { typeof(MissionListEntity), new Config("/my/missions", "Json/Mission/mission_list") },
            {typeof(MissionUpdateEntity), new Config("/my/missions/{0}", "Json/Mission/mission_update")},
            { typeof(MissionADVUpdateEntity), new Config("/my/mission_adventures/{0}", string.Empty) },
            
            {typeof(BattlePrepareEntity),new Config("/level_design/quests/{0}/start", "Json/Battle/battle_prepare")},
            {typeof(BattleResultEntity),new Config("/level_design/quests/{0}/finish", "Json/Battle/battle_result")},

            {typeof(EnhancementItemsEntity), new Config("/my/enhancement_items", "Json/item/enhancement_item_user") },
            {typeof(EnhancementItemDisposalEntity), new Config("/my/enhancement_items/{0}/disposal", string.Empty) },

            {typeof(StaminaItemsEntity), new Config("/my/stamina_items/", string.Empty) },
            {typeof(StaminaTransactionCreateEntity), new Config("/my/stamina_items/{0}/transactions", string.Empty) },
            {typeof(StaminaTransactionUpdateEntity), new Config("/my/stamina_items/{0}/transactions/{1}", string.Empty) },
            { typeof(EvolutionItemsEntity), new Config("/my/evolution_items", string.Empty) },

            {typeof(AlbumListEntity), new Config("/my/adventure_books", "Json/StoryAlbum/album_list")},
            {typeof(AlbumReadEntity), new Config("/my/adventure_books/{0}", "Json/StoryAlbum/album_read")},

            {typeof(DeckEntity),new Config("/my/decks", string.Empty)},
            {typeof(DeckUpdateEntity),new Config("/my/decks", string.Empty)},

            {typeof(QuestTransactionCreateEntity), new Config("/stages/{0}/transactions", string.Empty) },
            {typeof(QuestTransactionUpdateEntity), new Config("/stages/{0}/transactions/{1}", string.Empty) },
            {typeof(QuestTransactionResultEntity), new Config("/stages/{0}/transactions/{1}/result", string.Empty) },
            {typeof(QuestTransactionRetireEntity), new Config("/stages/{0}/transactions/{1}/retire", string.Empty) },
            {typeof(QuestTransactionDefeatEntity), new Config("/stages/{0}/transactions/{1}/defeat", string.Empty) },

            {typeof(EventTransactionCreateEntity), new Config("/special/stages/{0}/transactions", string.Empty) },
            {typeof(EventTransactionUpdateEntity), new Config("/special/stages/{0}/transactions/{1}", string.Empty) },
            {typeof(EventTransactionResultEntity), new Config("/special/stages/{0}/transactions/{1}/result", string.Empty) },
            {typeof(EventTransactionRetireEntity), new Config("/special/stages/{0}/transactions/{1}/retire", string.Empty) },
            {typeof(EventTransactionDefeatEntity), new Config("/special/stages/{0}/transactions/{1}/defeat", string.Empty) },

            {typeof(WeekdayStaminaRecoveryTransactionCreate), new Config("/billing_point_shop/weekday_stamina_recovery/transactions", string.Empty) },
            { typeof(WeekdayStaminaRecoveryTransactionUpdate), new Config("/billing_point_shop/weekday_stamina_recovery/transactions/{0}", string.Empty) },

            {typeof(CharacterFamiliarityEntity), new Config("/my/character_familiarities", string.Empty)},

            {typeof(GameResourceVersionEntity), new Config("/resource_versions/{0}" ,"Json/Download/resource_version")},
            { typeof(MasterDataListEntity), new Config("", string.Empty)},
            { typeof(SoundListEntity), new Config("", string.Empty)},
            { typeof(RequirementVersionEntity),new Config("/requirement_version", string.Empty)},

            {typeof(PushTokenEnity),new Config("/my/push_token", string.Empty)},
            {typeof(DeletePushTokenEnity),new Config("/my/push_token", string.Empty)},
        };

        /// <summary>
        /// Carries one outcome of ProcessAPIRx. Each constructor fills either result, error or
        /// isTimeout, plus the originating request, and leaves the others at their defaults.
        /// ProcessAPIRx as shown only builds the result form.
        /// </summary>
        public class RxResult
        {
            public T result;
            /// <summary>
            /// Nullable so that hasError can tell whether an error was supplied; only the ErrorInfo
            /// constructor sets it.
            /// </summary>
            public APIClient.ErrorInfo? error;
            public bool isTimeout;
            public EntityRequest request;

            public RxResult(T _result, EntityRequest _request = null)
            {
                result = _result;
                request = _request;
            }

            /// <summary>
            /// Sets only error and request; result stays null.
            /// </summary>
            public RxResult(APIClient.ErrorInfo _error, EntityRequest _request = null)
            {
                this.error = _error;
                request = _request;
            }

            /// <summary>
            /// Sets only the flag, so constructing with false gives an instance whose hasError is
            /// false yet whose result is null.
            /// </summary>
            public RxResult(bool _isTimeout, EntityRequest _request = null)
            {
                isTimeout = _isTimeout;
                request = _request;
            }

            /// <summary>
            /// True on a timeout or on any supplied error; an instance made from a result alone
            /// reports false.
            /// </summary>
            public bool hasError
            {
                get { return isTimeout || error.HasValue; }
            }
        }

        /// <summary>
        /// Wraps an existing result in an observable that emits it once and completes, the same
        /// shape ProcessAPIRx returns.
        /// </summary>
        public static IObservable<RxResult> Return(RxResult ret)
        {
            return Observable.Return(ret);
        }

        /// <summary>
        /// Treats jsonString as a Resources path, not as JSON text. It loads that TextAsset and
        /// maps its contents to T.
        /// </summary>
        public static T FromJson(string jsonString)
        {
            try
            {
                return JsonMapper.ToObject<T>(Resources.Load<TextAsset>(jsonString).text);
            }
            catch (Exception e)
            {
                // A missing asset makes Resources.Load return null, so reading .text throws and
                // lands here, as does any mapping error. The failure is only logged.
                Debug.LogErrorFormat("Error Json convert : {0}", e);
            }

            // Falls back to a fresh default T, so callers get an empty entity rather than null on
            // any failure.
            return new T();
        }

        public static void Get(Action<T> successCallback, Action<APIClient.ErrorInfo> errorCallback, Action<Action> timeoutCallback = null)
        {
            // Sends a default EntityRequest. The URL then comes from whatever it builds, or from
            // the registered apiPath when that is empty.
            var request = new EntityRequest();
            Get(request, successCallback, errorCallback, timeoutCallback);
        }

        public static void Get(EntityRequest request, Action<T> successCallback, Action<APIClient.ErrorInfo> errorCallback, Action<Action> timeoutCallback = null)
        {
            // The Dictionary indexer throws KeyNotFoundException when T has no entry in configs,
            // for example ExceptionEntity. This lookup runs before any network call.
            Config config = configs[typeof(T)];

            // A URL built by the request wins. The fallback passes apiPath unformatted, so an
            // entry with {0} slots only resolves when the request builds the URL itself.
            var url = request.ApiFullURL();
            if (string.IsNullOrEmpty(url))
            {
                url = config.apiPath;
            }

            APIClient.Instance.Get(url, result =>
            {
                // Logs the URL and raw body before mapping, so the body is visible even if
                // JsonMapper then throws.
                Debug.LogFormat("<color=blue>GET: {0} </color>,result: {1} ", url, result);
                // Mapping runs inside the APIClient success callback, so successCallback receives
                // an already deserialized T.
                T entity = JsonMapper.ToObject<T>(result);
                successCallback.Invoke(entity);
            }, errorCallback, timeoutCallback);
        }

        /// <summary>
        /// Resolves the URL the same way as Get. The body comes from request.RequestJson(), and the
        /// reply is logged and mapped to T.
        /// </summary>
        public static void Post(EntityRequest request, Action<T> successCallback, Action<APIClient.ErrorInfo> errorCallback, Action<Action> timeoutCallback = null)
        {


            Config config = configs[typeof(T)];

            var url = request.ApiFullURL();
            if (string.IsNullOrEmpty(url))
            {
                url = config.apiPath;
            }

            APIClient.Instance.Post(url, request.RequestJson(), result =>
            {
                Debug.LogFormat("<color=blue>POST: {0} </color>,result: {1} ", url, result);
                T entity = JsonMapper.ToObject<T>(result);
                successCallback.Invoke(entity);
            }, errorCallback, timeoutCallback);
        }

        /// <summary>
        /// Same flow as Post but through APIClient.Put, and the reply is not logged.
        /// </summary>
        public static void Put(EntityRequest request, Action<T> successCallback, Action<APIClient.ErrorInfo> errorCallback, Action<Action> timeoutCallback = null)
        {
            Config config = configs[typeof(T)];

            var url = request.ApiFullURL();
            if (string.IsNullOrEmpty(url))
            {
                url = config.apiPath;
            }

            APIClient.Instance.Put(url, request.RequestJson(), result =>
            {
                T entity = JsonMapper.ToObject<T>(result);
                successCallback.Invoke(entity);
            }, errorCallback, timeoutCallback);
        }

        /// <summary>
        /// Like Put, passes request.RequestJson() as the body, here to APIClient.Delete, and maps
        /// the reply to T without logging.
        /// </summary>
        public static void Delete(EntityRequest request, Action<T> successCallback, Action<APIClient.ErrorInfo> errorCallback, Action<Action> timeoutCallback = null)
        {
            Config config = configs[typeof(T)];

            var url = request.ApiFullURL();
            if (string.IsNullOrEmpty(url))
            {
                url = config.apiPath;
            }

            APIClient.Instance.Delete(url, request.RequestJson(), result =>
            {
                T entity = JsonMapper.ToObject<T>(result);
                successCallback.Invoke(entity);
            }, errorCallback, timeoutCallback);
        }
        /// <summary>
        /// Returns an observable that, once the request succeeds, emits one RxResult holding the
        /// mapped entity and then completes. On error or timeout it emits nothing and does not
        /// complete. Those outcomes go only to the callbacks, which default to APICallBack.Error
        /// and APICallBack.Timeout. timeoutdebug is not read in the body.
        /// </summary>
        public static IObservable<RxResult> ProcessAPIRx(EntityRequest request, APIType type = APIType.GET, Action<APIClient.ErrorInfo> errorCallback = null
            , Action<Action> timeoutCallback = null, bool timeoutdebug = false)
        {
            // A plain Subject passes the result only to observers already subscribed when
            // APIClient calls back; later subscribers see nothing.
            Subject<RxResult> obs = new Subject<RxResult> ();
            Config config = configs[typeof(T)];

            var url = request.ApiFullURL();
            if (string.IsNullOrEmpty(url))
            {
                url = config.apiPath;
            }

            // _request is the same object as request; it is stored in the RxResult so subscribers
            // can tell which request produced it.
            var _request = request;

            Action<string> successCallback = (result =>
            {
                // The entity is mapped before OnNext, and OnCompleted follows at once, so the
                // stream carries a single value.
                T entity = JsonMapper.ToObject<T>(result);
                obs.OnNext(new RxResult(entity, _request));
                obs.OnCompleted();
            });

            // A caller-supplied errorCallback replaces the shared APICallBack.Error handling
            // rather than adding to it.
            Action<APIClient.ErrorInfo> errorAction = err =>
            {
                if (errorCallback != null)
                    errorCallback(err);
                else
                {
                    APICallBack.Error(err);
                }

                // While TutorialRootController.Tutee is set, input is re-enabled through
                // HeaderManager after the failure is reported. The timeout path below does the
                // same.
                if(TutorialRootController.Tutee)
                {
                    HeaderManager.Instance.EnableEventSystem(true);
                }
            };

            Action<Action> timeoutAction = null;
            // retry is passed on untouched, so the chosen handler decides whether to resend the
            // request by invoking it.
            timeoutAction = (retry) =>
            {
                if (timeoutCallback != null)
                    timeoutCallback(retry);
                else
                {
                    APICallBack.Timeout(retry);
                }

                if (TutorialRootController.Tutee)
                {
                    HeaderManager.Instance.EnableEventSystem(true);
                }
            };

            // Only GET, POST and PUT issue a request. Any other APIType sends nothing, and the
            // returned stream then never emits.
            switch (type)
            {
                case APIType.GET:
                    APIClient.Instance.Get(url, successCallback, errorAction, timeoutAction);
                    break;

                case APIType.POST:
                    APIClient.Instance.Post(url, request.RequestJson(), successCallback, errorAction, timeoutAction);
                    break;

                case APIType.PUT:
                    APIClient.Instance.Put(url, request.RequestJson(), successCallback, errorAction, timeoutAction);
                    break;
            }

            // AsObservable hides the Subject, so subscribers cannot push values into it.
            return obs.AsObservable();
        }

        /// <summary>
        /// Serializes this instance with LitJson, so the text shows the fields JsonMapper reads,
        /// prefixed by the concrete type name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}] => {1} ", GetType(), JsonMapper.ToJson(this));
        }
    }
}
