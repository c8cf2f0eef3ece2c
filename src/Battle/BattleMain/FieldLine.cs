/*
 * Inspector holder exposing a line Image and its marks GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.BattleMain
{
public class FieldLine : MonoBehaviour {
    public Image Line;
    public GameObject LineMarks;
}
}
