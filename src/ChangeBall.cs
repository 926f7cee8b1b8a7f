/*
 * Event argument carrying one status string, set at construction and read-only afterwards.
 */
using System;
public class ChangeBall : EventArgs
{
	private ChangeBall(){}
	public ChangeBall( string status ){
		Status = status;
	}
	public string Status
	{
		get; private set;
	}
}
