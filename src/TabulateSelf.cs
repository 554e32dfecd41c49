/*
 * Adds its GameObject to a given list and removes it when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TabulateSelf : MonoBehaviour {
	
	List<GameObject> list;

	public void SetList(List<GameObject> list) {
		this.list = list;
		list.Add(gameObject);
	}

	protected void OnDestroy() {
		if(list != null) list.Remove(gameObject);
	}
}
