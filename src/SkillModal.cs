/*
 * Shows one element panel for the skill modal: Setup activates only the entry of elements whose
 * index equals Element.All cast to int, and hides every other entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3;
using Y3.Data;
using Y3.Utils;
using DG.Tweening;

#pragma warning disable 0414

public class SkillModal : MonoBehaviour, ModalBase
{
	[SerializeField]
	private GameObject[] elements;

	[SerializeField]
	private Text SkillNameLabel;

	[SerializeField]
	private Text SkillDescLabel;

	public void Setup()
	{

        var element = Element.All;
        for (int i = 0; i < elements.Length; i++) {
            elements[i].SetActive(i == (int)element);
        }
    }
} 
