/*
 * Dialog that, on OK, reads the map width and height from two text fields, raises Closed with both
 * values, then calls ShowGameDialog with its own object name and false.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSetMapSize : MonoBehaviour {
	/// <summary>
	/// The text x.
	/// </summary>
	public Text TextX;
	public Text TextY;
	public const int DEFAULT_X = 11;
	public const int DEFAULT_Y = 18;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnClickOK(){
		int x = DEFAULT_X;
		int y = DEFAULT_Y;
		try{
			x = int.Parse(TextX.text);
		}catch(System.Exception ex){
			// do nothing;
		}
		// Each axis is parsed and defaulted on its own, so a bad X does not discard a valid Y; for
		// example X "" and Y "20" give 11 by 20.
		try{
			y = int.Parse(TextY.text);
		}catch(System.Exception ex){
			// do nothing;
		}
		OnClosed(new EventArgsClosed(x, y));
		GameDirector.Instance.dialogs.ShowGameDialog(name, false);
	}
	
	public class EventArgsClosed: System.EventArgs {
		public int X = DEFAULT_X;
		public int Y = DEFAULT_Y;
		public EventArgsClosed(int x, int y){
			X = x;
			Y = y;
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
