/*
 * Dialog names for the map builder, passed to ShowGameDialog to open a dialog.
 */
using UnityEngine;

namespace MapBuilder
{
public class Constants {
	public const string DLG_SETDURATION = "DialogSetDuration";
	public const string DLG_SETMAPSIZE = "DialogSetMapSize";
	public const string DLG_CONFIRM = "DialogPopupConfirm";
}
}
