/// <summary>
/// Central list of asset paths for modal dialogs and their building blocks, kept as string
/// constants so that callers share one spelling of each path. The paths are relative and carry no
/// file extension, and most sit under Layouts/Prefabs/Modal, grouped in subfolders such as Card,
/// Story and Menu; only the accessory detail view lives under Layouts/Prefabs/Accessory instead.
/// Renaming or moving an asset means editing its constant here, and because the values are const,
/// callers must be recompiled to see the change.
/// </summary>
public static class ModalCreatorPrefabsName
{
    /// <summary>
    /// Both creator buttons share the CreatorPrefab folder; the green one differs only in its final
    /// name segment.
    /// </summary>
    public const string CreatorButton = "Layouts/Prefabs/Modal/CreatorPrefab/CreatorButton";
    public const string CreatorButtonGreen = "Layouts/Prefabs/Modal/CreatorPrefab/CreatorButtonGreen";

    /// <summary>
    /// The text and input field pieces sit beside the buttons in the same CreatorPrefab folder.
    /// </summary>
    public const string CreatorText = "Layouts/Prefabs/Modal/CreatorPrefab/CreatorText";
    public const string CreatorInputField = "Layouts/Prefabs/Modal/CreatorPrefab/CreatorInputField";

    // 汎用ブロック画面
    public const string ModalFlexibleCreator = "Layouts/Prefabs/Modal/FlexibleCreatorModal";

    // UIBlurマテリアル
    public const string UiBlurMaterial = "Layouts/Prefabs/Modal/Shaders/UiBlur";

    // メッセージボックス
    public const string GenericMsgBoxOk = "Layouts/Prefabs/Modal/GenericMsgBoxOk";
    /// <summary>
    /// The Ok, Cancel and OkCancel variants differ only in the last path segment, giving one prefab
    /// per button set.
    /// </summary>
    public const string GenericMsgBoxCancel = "Layouts/Prefabs/Modal/GenericMsgBoxCancel";
    public const string GenericMsgBoxOkCancel = "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel";

    // メッセージボックス(スクロール対応)
    public const string ScrollMsgBoxOk = "Layouts/Prefabs/Modal/ScrollMsgBoxOk";
    /// <summary>
    /// The scroll variants mirror the generic box names, with a Scroll prefix in place of Generic.
    /// </summary>
    public const string ScrollMsgBoxCancel = "Layouts/Prefabs/Modal/ScrollMsgBoxCancel";
    public const string ScrollMsgBoxOkCancel = "Layouts/Prefabs/Modal/ScrollMsgBoxOkCancel";

    // アラート
    public const string ModalAlert = "Layouts/Prefabs/Modal/AutoTextModal";

    public const string DoubleTabDialog = "Layouts/Prefabs/Modal/DoubleTabDialog";

    // カード詳細
    public const string CardDetailDialog = "Layouts/Prefabs/Modal/Card/CardDetailView";

    // オブジェ詳細
    public const string AccessoryDetailDialog = "Layouts/Prefabs/Accessory/AccessoryDetailView";
    // スキル詳細
    public const string SkillDetailsDialog = "Layouts/Prefabs/Modal/Skill/SkillDetail";

    // 売却値表示
    public const string ItemSaleDialog = "Layouts/Prefabs/Modal/ItemSaleDialog";

    // エンチャント
    public const string ConfirmEnchantItem = "Layouts/Prefabs/Modal/Card/ConfirmEnchantItem";
    // おまかせ編成
    public const string ConfirmAutoFormation = "Layouts/Prefabs/Modal/Card/ConfirmAutoFormation";
    // 進化確認
    public const string ConfirmEvolutionStatus = "Layouts/Prefabs/Modal/Card/ConfirmEvolutionStatus";
    /// <summary>
    /// The three evolution paths share the Card subfolder with the enchant and auto-formation
    /// confirmations.
    /// </summary>
    public const string ConfirmEvolutionItem = "Layouts/Prefabs/Modal/Card/ConfirmEvolutionItem";
    public const string ConfirmEvolutionResult = "Layouts/Prefabs/Modal/Card/ConfirmEvolutionResult";

    // イベント詳細
    public const string EventDetailsDialog = "Layouts/Prefabs/Modal/Story/EventDetails";

    // メンテナンス
    public const string MaintenanceDialog = "Layouts/Prefabs/Modal/MaintenanceDialog";
    /// <summary>
    /// Shares the Modal folder root with the maintenance dialog above.
    /// </summary>
    public const string AppVersionUpDialog = "Layouts/Prefabs/Modal/AppVersionUpDialog";

    // シンプル黒ボックス
    public const string GenericlBlackAutoText = "Layouts/Prefabs/Modal/BlackAutoTextBox";

    // 確認モーダルのコンテンツ
    public const string ModalConfirmContent = "Layouts/Prefabs/Modal/ConfirmContents";

    public const string EmptyRewardDialog = "Layouts/Prefabs/Modal/EmptyRewardDialog";

    public const string ScrollViewDialog = "Layouts/Prefabs/Modal/ScrollViewDialog";

    // スタミナ回復確認
    public const string ConfirmRecoverStamina = "Layouts/Prefabs/Modal/Story/ConfirmRecoverStamina";

    // 汎用WebView
    public const string SupportWebViewDialog = "Layouts/Prefabs/Modal/SupportWebViewDialog";
    
    // メニューのメッセージ変更
    public const string MenuMessageDialog = "Layouts/Prefabs/Modal/Menu/EditMessageBox";
    // メニューで名前の変更
    public const string MenuRenameDialog = "Layouts/Prefabs/Modal/Menu/ReNameBox";

    // 報酬モーダル
    public const string RewardDialog = "Layouts/Prefabs/Modal/LoginBonus/RewardDialog";

    // 進化報酬モーダル
    public const string PotentialRewardDialog = "Layouts/Prefabs/Modal/PotentialRewardDialog";

    // ステージ情報
    public const string StageDetailDialog = "Layouts/Prefabs/Modal/StageDetailBoard";

    /// <summary>
    /// Like ConfirmRecoverStamina, this stamina popup sits in the Story subfolder rather than the
    /// Modal root.
    /// </summary>
    public const string QuestStaminaRecoveryPopup = "Layouts/Prefabs/Modal/Story/QuestStaminaRecoveryPopup";
}
