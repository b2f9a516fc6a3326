/*
 * Holds a serializable snapshot of a Factory's name term, place, points, league, icon index and
 * ownership flag, copied once in the constructor.
 */
using System;


[Serializable]
public class FactorySaveData
{
	public string Name;
	public int Place;
	public int Points;
	public LeagueType LeagueType;
	public int IconIndex;
	public bool IsMyFactory;

	public FactorySaveData(Factory factory)
	{
		Name = factory.Name.mTerm;
		Place = factory.Place;
		Points = factory.Points;
		LeagueType = factory.LeagueType;
		IconIndex = factory.IconIndex;
		IsMyFactory = factory.IsMyFactory;
	}
}
