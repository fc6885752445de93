// Stand-in for NGUI: NGUITools, adding children to the UI hierarchy.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		return attach(parent, new GameObject());
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return attach(parent, (GameObject)UnityEngine.Object.Instantiate(prefab));
	}

	private static GameObject attach(GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			// Unlike NGUI, the child does not take the parent's layer.
			Transform tf = go.transform;
			tf.parent = parent.transform;
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
		}
		return go;
	}

	public static void SetDirty(UnityEngine.Object obj)
	{
	}
}
