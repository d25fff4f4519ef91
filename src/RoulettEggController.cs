/*
 * Removes the last configCount wheel segments from the breed lab, advances its respin index
 * without passing the last boost entry, then sets startTweening.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class RoulettEggController : MonoBehaviour{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnSegmentOpeningComplete()
	{
		BreedLabDialog component = Camera.main.GetComponent<GameScene>().breedLabScript;
		for (int i = 0; i < component.configCount; i++)
		{
			component.parentSegments[component.parentSegments.Count - 1].GetComponent<UISprite>().color = new Color32(85, 171, 21, 0);
			UnityEngine.Object.Destroy(component.parentSegments[component.parentSegments.Count - 1]);
			component.parentSegments.RemoveAt(component.parentSegments.Count - 1);
		}
		// Caps the index. Example: with 3 boost percents, index 2 stays 2.
		if (component.respinIndex < component.respinBoostPercents.Length - 1)
		{
			component.respinIndex++;
		}
		component.startTweening = true;
	}
}
