/*
 * Builds a tree of labelled menu entries from underscore-style paths and maps a path back to the
 * list index chosen at each depth. CreateLink consumes a queue of path segments: every segment
 * except the last becomes a child node keyed with a "* " prefix, and the last one stores the data
 * in this node's collection. GetStrings builds the option list once and caches it in Keys.
 * GetNode, GetData and IsNode all index into that cache, so GetStrings must run on a node before
 * those are used.
 */
using System.Collections.Generic;
using UnityEngine;
using static Y3.Utils.TextData;
using System;
using UniRx;




public class LinkedDictionaryNode
{
    private readonly LinkedDictionary link;
    private readonly CollectionDictionary collection;

    /// <summary>
    /// Filled once by GetStrings: slot 0 is a placeholder, then the child node keys, then the leaf
    /// keys. Later CreateLink calls do not change it.
    /// </summary>
    private List<string> Keys = new List<string>();

    public LinkedDictionaryNode()
    {
        link = new LinkedDictionary();
        collection = new CollectionDictionary();
    }

    public bool IsNode(int idx)
    {
        // Child node keys sit at indices 1 through link.Count, right after the placeholder at 0.
        // Leaf keys come after them, so only that range names a child node.
        if (idx < 1 || idx > link.Count)
        {
            return false;
        }

        return true;
    }

    public LinkedDictionaryNode GetNode(int idx)
    {
        return link[Keys[idx]];
    }

    public Tuple<IDs, Param> GetData(int idx)
    {
        return collection[Keys[idx]];
    }

    public string[] GetStrings()
    {
        if (Keys.Count != 0)
        {
            return Keys.ToArray();
        }

        Keys.Add("Please select");

        foreach (var item in link)
        {
            Keys.Add(item.Key);
        }

        foreach (var item in collection)
        {
            Keys.Add(item.Key);
        }

        return Keys.ToArray();
    }

    public int[] FindKey(string id)
    {
        // For "A_B_C" the segments become "* A", "* B" and "C". If each is found at index 1, the
        // result is [1,1,1] and the walk goes down two levels. A segment that is not found gives
        // -1, and the pointer stays on the same node.
        var category = id.Split('_');

        if (category.Length == 0)
        {
            return null;

        }

        int[] keys = new int[category.Length];

        var pointer = this;
        for (var i = 0; i < category.Length; i++)
        {
            if (i != category.Length - 1)
            {
                category[i] = "* " + category[i];
            }

            keys[i] = System.Array.IndexOf(pointer.GetStrings(), category[i]);

            if (pointer.IsNode(keys[i]))
            {
                pointer = pointer.link[category[i]];
            }

        }

        return keys;
    }

    public void CreateLink(Queue<string> category, Tuple<IDs, Param> data)
    {
        var name = category.Dequeue();

        if (category.Count > 0)
        {
            name = "* " + name;

            if (!link.ContainsKey(name))
            {
                link[name] = new LinkedDictionaryNode();
            }

            link[name].CreateLink(category, data);
        }
        else
        {
            // A leaf name that is already present is overwritten by the new data.
            collection[name] = data;
        }

    }


    public class LinkedDictionary : Dictionary<string, LinkedDictionaryNode>
    {

    }

    public class CollectionDictionary : Dictionary<string, Tuple<IDs, Param>>
    {

    }
}
