using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

using UnityEngine.UI;

public class FlagCategorizer : VerticalLayoutGroup
{
	[Flags]
	public enum Categories
	{
		Level	= 1 << 0,
		Hub	= 1 << 1,
		Story	= 1 << 2,
		Debug			= 1 << 3,
		Demo	= 1 << 4,
		Replay = 1 << 5,
		ALL		= ~0,
	}

	[System.Serializable]
	public class CategoryDict : Fire.Types.UnityDict<GameObject, Categories> { }
	
	[SerializeField] private Categories m_category;

	public CategoryDict m_categories = new CategoryDict();

	public Categories Category
	{
		get { return m_category; }
		set { m_category = value; ValidateSelectedCategory(); }
	}

#if UNITY_EDITOR
	protected override void OnValidate()
	{
		base.OnValidate();

		if(!Application.isPlaying)
		{
			RecalculateCategoriesIfNeeded();
			ValidateSelectedCategory();
		}
	}
#endif

	protected override void OnEnable()
	{
		base.OnEnable();
		ValidateSelectedCategory();
	}

	public void SelectCategory(Categories category)
	{
		m_category = category;
		ValidateSelectedCategory();
	}

	public void ValidateSelectedCategory(bool recalculate = false)
	{
		if(recalculate) RecalculateCategoriesIfNeeded();

		foreach(var kv in m_categories)
			kv.Key.SetActive((kv.Value & m_category) == m_category);
	}

	private void RecalculateCategoriesIfNeeded()
	{
		if(m_categories == null)
			m_categories = new CategoryDict();

		// If any keys in m_categories have no object or the parent object is not me, remove them
		foreach(var cat in m_categories.Where((obj)=>{return obj.Key == null ||obj.Key.transform.parent != transform;}).ToArray())
			m_categories.Remove(cat.Key);

		// For each of my children, if they are not in the list of m_categories, add them with no category
		for(int i = 0; i < transform.childCount; ++i)
		{
			GameObject child = transform.GetChild(i).gameObject;

			if(!m_categories.ContainsKey(child))
				m_categories[child] = default(Categories);
		}
	}
}
