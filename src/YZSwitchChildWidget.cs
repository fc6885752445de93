using UnityEngine;

public class YZSwitchChildWidget : MonoBehaviour {
	public YZSwitchChildWidget() {
        }
    
    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public virtual void showWidget() {
		gameObject.SetActive(true);
	}
	
	public virtual void showWidget(int nParam) {
		gameObject.SetActive(true);
	}
	
	public virtual void hideWidget() {
		gameObject.SetActive(false);
	}
	

	/// <summary>
	/// Calls the virtual hide, so derived panels' overridden hide steps also run on destroy.
	/// </summary>
	void OnDestroy(){
		hideWidget();
	}
}
