/*
 * Dialog that, on OK, reads a duration from a text field, raises Closed with that value, then
 * calls ShowGameDialog with its own object name and false.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSetBrickDuration : MonoBehaviour {
	/// <summary>
	/// The text duration.
	/// </summary>
		public Text TextDuration;
	public const int DURATION = 100;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClickOK(){
		int duration = DURATION;
		try{
			// Empty, non-numeric or out-of-range text throws and is swallowed, so DURATION is
			// kept; for example "abc" yields 100.
			duration = int.Parse(TextDuration.text);
		}catch(System.Exception ex){
			// do nothing;
		}
		OnClosed(new EventArgsClosed(duration));
		GameDirector.Instance.dialogs.ShowGameDialog(name, false);
	}

	public class EventArgsClosed: System.EventArgs {
		public int Duration = DURATION;
		public EventArgsClosed(int duration){
			Duration = duration;
		}
	}
	
	public delegate void EventHandlerDialog(object sender, EventArgsClosed e);
	public event EventHandlerDialog Closed;
	protected void OnClosed(EventArgsClosed e){
		EventHandlerDialog handler = Closed;
		if (handler != null) {
			handler(this, e);
	}
	}

}
