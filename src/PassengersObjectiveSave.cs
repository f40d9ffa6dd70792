/*
 * Serializable record of one passenger objective; spots are stored by name.
 */
using System;

[Serializable]
public class PassengersObjectiveSave
{
	public string _from;
	public string _to;
	public int _passengers;
	public int _reward;
	public float _timeLimit;
}
