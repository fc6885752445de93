// Stand-in for NGUI: UIPanel, of which only the depth is used.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
}
