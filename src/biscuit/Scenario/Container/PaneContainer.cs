/*
 * Keeps, for one pane, a template entity for each entity type and the named instances copied from
 * those templates. registerEntities maps each instance name to its type, and entities maps each
 * type to its instances by name. Create, clone, rename and delete update both maps together, so an
 * instance name is unique across all types. A type must be registered as an original, or copied
 * from another container, before instances of it are created or looked up, because that step
 * creates the per-type table the lookups index directly.
 */
using System.Collections.Generic;
using UnityEngine;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Container
{
  public class PaneContainer
  {
    private ScenarioPane scenarioPane = null;

    /// <summary>
    /// オリジナルインスタンズタイプ
    /// </summary>
    private Dictionary<System.Type, BaseEntity> originalEntities = new Dictionary<System.Type, BaseEntity>();

    /// <summary>
    /// 登録表
    /// </summary>
    private Dictionary<string, System.Type> registerEntities = new Dictionary<string, System.Type>();

    /// <summary>
    /// 登録インスタンス
    /// </summary>
    private Dictionary<System.Type, Dictionary<string, BaseEntity>> entities = new Dictionary<System.Type, Dictionary<string, BaseEntity>>();
  
    public PaneContainer ()
    {
    }

    /// <summary>
    /// パネルコンテナを読み込む
    /// </summary>
    /// <param name="pane">パネルコンテナ</param>
    public void CopyRegisterOriginalEntities(PaneContainer pane)
    {
      // The dictionary is shared by reference, not copied, so originals registered later through
      // either container appear in both; entity tables are created here only for the types
      // already registered at this point.
      originalEntities = pane.originalEntities;
      foreach (System.Type type in originalEntities.Keys) {
        if (!entities.ContainsKey(type)) {
          entities[type] = new Dictionary<string, BaseEntity>();
        }
      }
    }

    /// <summary>
    /// クローンインスタンスの元となるオリジナルインスタンスを登録する
    /// </summary>
    /// <param name="originalEntity">BaseEntityを継承したオリジナルインスタンス</param>
    public void RegisterOriginalEntity<T>(T originalEntity) where T : BaseEntity
    {
      // Registering a type again keeps the first original, and its existing instances are left
      // alone.
      System.Type type = typeof(T);

      if (!originalEntities.ContainsKey(type)) {
        originalEntities.Add(type, originalEntity);
        entities[type] = new Dictionary<string, BaseEntity>();
      }
    }

    /// <summary>
    /// オリジナルインスタンスを取得する
    /// </summary>
    /// <returns>BaseEntityを継承したインスタンス</returns>
    private T GetOriginal<T>() where T : BaseEntity
    {
      System.Type type = typeof(T);

      if (originalEntities.ContainsKey(type)) {
        return (T)originalEntities[type];
      }

      return null;
    }

    /// <summary>
    /// オリジナルインスタンスを取得する
    /// </summary>
    /// <returns>BaseEntityを継承したインスタンス</returns>
    private BaseEntity GetOriginal(System.Type t)
    {
      if (originalEntities.ContainsKey(t)) {
        return originalEntities[t];
      }
      return null;
    }

    /// <summary>
    /// インスタンスを探す
    /// </summary>
    /// <param name="instanceName">検索するインスタンス名</param>
    /// <returns>見つかったインスタンス or null</returns>
    public T FindEntity<T>(string instanceName) where T : BaseEntity
    {
      System.Type type = typeof(T);

      // Only T's table is searched, so a name registered under another type gives null.
      if (entities[type].ContainsKey(instanceName)) {
        return (T)entities[type][instanceName];
      }

      return null;
    }

	public List<BaseEntity> AllEntity<T> ()
	{
      System.Type type = typeof(T);
	  // Returns a new list, so callers can change it without affecting the container.
	  List<BaseEntity> list = new List<BaseEntity> (entities [type].Values);
	  return list;
	}

	public List<BaseEntity> AllEntity ()
	{
		// Collects the instances of every registered type into one new list.
		List<BaseEntity> list = new List<BaseEntity>();
		foreach (var dic in entities.Values) {
			list.AddRange (dic.Values);
		}
		return list;
	}

	/// <summary>
	/// インスタンスを探す
	/// </summary>
	/// <param name="instanceName">検索するインスタンス名</param>
	/// <returns>見つかったインスタンス or null</returns>
	public BaseEntity FindEntity (string instanceName)
	{
		// An empty name returns null without logging. Otherwise the type is resolved through
		// registerEntities, so one lookup covers every type, and an unknown name is logged and
		// gives null.
		if (instanceName == string.Empty) {
			return null;
		}

		System.Type type = FindEntityType (instanceName);
		if (type == null) {
          UnityEngine.Debug.LogError("Find Not Found: " + instanceName);
			return null;
		}

		if (entities [type].ContainsKey (instanceName)) {
			return entities [type] [instanceName];
		}

		return null;
	}

    /// <summary>
    /// インスタンスが登録されているかどうか
    /// </summary>
    /// <param name="instanceName">調べるインスタンス名</param>
    /// <returns>boolean true:既存エンティティ / false:指定したインスタンス名で登録されていない</returns>
    public bool ContainsEntity(string instanceName)
    {
      return registerEntities.ContainsKey(instanceName);
    }

    /// <summary>
    /// インスタンスへの型を検索する
    /// </summary>
    /// <param name="instanceName">インスタンス名</param>
    /// <returns>インスタンスの型</returns>
    public System.Type FindEntityType(string instanceName)
    {
      if (ContainsEntity(instanceName)) {
        return registerEntities[instanceName];
      }
      return null;
    }

    /// <summary>
    /// インスタンスの名前を変更する
    /// </summary>
    /// <param name="instanceName">旧インスタンス名</param>
    /// <param name="newInstanceName">新インスタンス名</param>
    public void RenameEntity(string instanceName, string newInstanceName)
    {
      // Both maps are rekeyed and the entity's own InstanceName is updated so all three agree. An
      // unknown old name does nothing. A new name already registered makes Dictionary.Add throw
      // ArgumentException.
      if (ContainsEntity(instanceName)) {
        System.Type type = registerEntities[instanceName];
        registerEntities.Remove(instanceName);
        registerEntities.Add(newInstanceName, type);

        BaseEntity entity  =entities[type][instanceName];
        entity.InstanceName = newInstanceName;
        entities[type].Remove(instanceName);
        entities[type].Add(newInstanceName, entity);
      }
    }
	
    /// <summary>
    /// オリジナルインスタンスからクローンを生成する
    /// </summary>
    /// <param name="entity">オリジナルインスタンス</param>
    /// <param name="instanceName">生成後のインスタンスの名前</param>
    /// <returns>クローンインスタンス</returns>
    public T CloneEntity<T> (T entity, string resourceName, string instanceName)  where T : BaseEntity
    {
      // すでに登録して場合はエラー
      if (ContainsEntity(instanceName)) {
        UnityEngine.Debug.LogError("Existing Entity: " + instanceName + " / " + FindEntityType(instanceName));
        return null;
      }

      // The type comes from the passed entity's runtime type, not from T, so the copy is made from
      // that type's original. The copy then takes the passed entity's parent, position, scale,
      // order and visibility, with 0.0f as SetShow's second argument.
      System.Type type = entity.GetType();

		BaseEntity original = GameObject.Instantiate(GetOriginal(type));
		original.Setup(resourceName);
		original.InstanceName = instanceName;
		entities[type].Add(instanceName, original);
      registerEntities.Add(instanceName, type);

      original.SetParent(entity.GetParent());
      original.SetPosition(entity.GetPosition());
      original.SetScale(entity.GetScale());
      original.SetOrder(entity.GetOrder());
      original.SetShow(entity.IsShow(), 0.0f);
		return (T)original;
    }

    /// <summary>
    /// オリジナルインスタンスからクローンを生成する
    /// </summary>
    /// <param name="instanceName">生成後のインスタンスの名前</param>
    /// <returns>クローンインスタンス</returns>
    public T CreateEntity<T>(string resourceName, string instanceName) where T : BaseEntity
    {
      // すでに登録して場合はエラー
      if (ContainsEntity(instanceName)) {
        UnityEngine.Debug.LogError("Existing Entity: " + instanceName + " / " + FindEntityType(instanceName));
        return null;
      }

      System.Type type = typeof(T);

		// A copy of T's original is instantiated and the template itself stays unchanged. Setup
		// and the name are applied before the copy is registered in both maps.
		T original = GameObject.Instantiate(GetOriginal<T>());
		original.Setup(resourceName);
		original.InstanceName = instanceName;
      entities[type].Add(instanceName, original);
      registerEntities.Add(instanceName, type);

      return original;
    }

    /// <summary>
    /// クローンインスタンスを削除する
    /// </summary>
    /// <param name="entity">BaseEntityを継承したインスタンス</param>
    public void DeleteEntity<T>(T entity) where T : BaseEntity
    {
      
      if (registerEntities.ContainsKey(entity.InstanceName)) {
        registerEntities.Remove(entity.InstanceName);

        // The table is chosen by entity.Type. An entity whose name is not registered here is
        // neither removed nor deleted.
        System.Type type = entity.Type;
        entities[type].Remove(entity.InstanceName);
        entity.Delete();
      }
    }
		
	public int GetHighOrder<T> ()
	{
      System.Type type = typeof(T);
		// Starts from 0, so an empty table or all-negative orders give 0. Orders 3, 7 and 5 give
		// 7.
		int high = 0;
		foreach (BaseEntity entity in entities[type].Values) {
			high = (entity.order >= high) ? entity.order : high;
		}
		return high;
	}

    /// <summary>
    /// コンテナを削除する
    /// </summary>
    public void Delete () {
      // Originals are only forgotten, not deleted; a fresh dictionary replaces the current one so
      // a container sharing it through CopyRegisterOriginalEntities keeps its originals.
      originalEntities = new Dictionary<System.Type, BaseEntity>();
      // Every instance is deleted before its table is cleared. The per-type tables themselves are
      // removed as well, so types must be registered again before new instances are created.
      foreach (Dictionary<string, BaseEntity> dic in entities.Values) {
        foreach (string key in dic.Keys) {
          dic[key].Delete();
        }
        dic.Clear();
      }
      entities.Clear();
      registerEntities.Clear();
    }

		public Font FindFont (string name)
		{
			// Returns whatever DataLoader.LoadFont gives for the name.
			Font font = DataLoader.LoadFont (name);
			return ((font != null) ? font : null);
		}

	}
}
