using System;

[Serializable]
public class PassengersObjectiveSave
{
	public string _from;
}
