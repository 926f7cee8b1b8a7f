/*
 * Hosts a reward roulette popup that wraps a child Roulette component. Assigning rouletteKind
 * builds the wheel, shows its top prize as "X" plus its name, and spins at once. Start then layers
 * the wheel's sprites, an overlay canvas and the arrow above this canvas. Closing hides the dialog
 * and raises AutoClosed with the roulette's result event. Before it is raised, that event is
 * stamped with runFrom so listeners know which screen opened the roulette. Awake binds the canvas
 * to the scene's "Main Camera" before any of this runs.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using RaldaNo.Sound;
using System;

// 루 렛

public class UIGameRoulette : MonoBehaviour
{

	/// <summary>
	/// These values are assigned to runFrom by callers and copied into the result arguments on
	/// close.
	/// </summary>
	public const string RUN_FROM_SHOP = "shop";
	public const string RUN_FROM_MAIN = "main";
	public const string RUN_FROM_GAMEOVER = "gameover";
	public const string RUN_FROM_MAINBOTTOM = "main_bottom";
	public const string RUN_FROM_99BALLS = "99balls";
	public const string RUN_FROM_BRICKART = "brickart";
	public const string RUN_FROM_CHALLENGE = "challenge";
	public string runFrom { get; set; }

	/// <summary>
	/// This is filled only by the rouletteKind setter, so Start layers the wheel only if
	/// rouletteKind was assigned before Start ran.
	/// </summary>
	private Roulette roulette;
	private string _rouletteKind;

	void Start()
	{
	
		// Sprites get consecutive orders from the canvas order, e.g. base 10 gives sprites 10, 11,
		// 12 and so on, the overlay canvas 15 and the arrow 20.
		int sortingOrder = GetComponent<Canvas>().sortingOrder;
		if (roulette != null)
		{
			roulette.gameObject.GetComponent<Canvas>().sortingOrder = sortingOrder;
			SpriteRenderer[] toRenders = roulette.gameObject.GetComponentsInChildren<SpriteRenderer>();
			int add = 0;
			foreach (SpriteRenderer b in toRenders)
			{
				b.sortingOrder = sortingOrder + add;
				add++;
			}
		}
		transform.Find("CanvasLastOrder").GetComponent<Canvas>().sortingOrder = sortingOrder + 5;
		transform.Find("Roulette_arrow").GetComponent<SpriteRenderer>().sortingOrder = sortingOrder + 10;
	}

	// Update is called once per frame
	void Update()
	{
		bool bExitPopup = false;
		if (Input.GetKeyDown(KeyCode.Escape) 
            && GameDirector.Instance.dialogs.IsTopDialog(this.gameObject.name) == true
			&& GameDirector.Instance.IsLoadingSomething() == false)
		{
			bExitPopup = true;
		}
		if (bExitPopup)
		{
			OnClickButtonClose();
		}
	}

	public string rouletteKind
	{
		get { return _rouletteKind; }
		// Each assignment looks up the child Roulette again, rebuilds it for the new kind and
		// starts a spin, so assigning twice spins twice.
		set
		{
			_rouletteKind = value;
			roulette = GetComponentInChildren<Roulette>();
			roulette.CreateRoulette(rouletteKind);
			transform.Find("TopBox").Find("TextGold").GetComponent<Text>().text = "X" + roulette.GetMaxName();
			roulette.RunRoulette();
		}
	}

	void Awake()
	{
		GetComponent<Canvas>().worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
	}

	public void OnClickButtonClose()
	{
		GameDirector.Instance.PlaySoundButtonClick();
		this.Close();
		Roulette roulette = GetComponentInChildren<Roulette>();
        // The result event must be a Roulette.RouletteEventArgs, because Close(EventArgs) writes
        // runFrom on it.
        this.Close(roulette.GetResultEvent());
	}
	public void OnClickButtonRun()
	{
		GameDirector.Instance.PlaySoundButtonClick();
        Roulette roulette = GetComponentInChildren<Roulette>();
        if (roulette != null)
        {
            roulette.RunRoulette();
        }
	}
	private void Close()
	{
		GameDirector.Instance.dialogs.ShowGameDialog(this.gameObject.name, false);
	}
    public void SetRouletteStartAvailable(bool bAvailable)
    {
        transform.Find("CanvasLastOrder").Find("ButtonStart").GetComponent<Button>().interactable = bAvailable;
    }
    /// <summary>
    /// The dialog is hidden first, then runFrom is written on the result arguments and AutoClosed
    /// is raised with them.
    /// </summary>
    public void Close(System.EventArgs e)
    {
        this.Close();
        Roulette.RouletteEventArgs args = e as Roulette.RouletteEventArgs;
        args.runFrom = runFrom;
        OnAutoClosed(e);
    }

	public event EventHandler AutoClosed;

	public virtual void OnAutoClosed(EventArgs e)
	{
		EventHandler handler = AutoClosed;
		if (handler != null)
			handler(this, e);
	}
	
}
