/*
 * Plain data holder for one manager's ability stats, plus three enums whose int values are
 * compared against the ability_type field.
 */
using UnityEngine;

public class Manager
{
    public enum ELEVATOR_ABILITY_TYPE
    {
        UPGRADE_COST,
        MOVEMENT_SPEED,
        LOADING_SPEED,
    }

    /// <summary>
    /// LiftTruckWorker compares ability_type with (int)WALKING_SPEED and (int)LOADING_SPEED, so
    /// reordering these members changes which stored number means which ability.
    /// </summary>
    public enum GROUND_ABILITY_TYPE
    {
        UPGRADE_COST,
        WALKING_SPEED,
        LOADING_SPEED,
    }

    public enum FLOOR_ABILITY_TYPE
    {
        UPGRADE_COST,
        ASSEMBLY_SPEED,
        PRODUCTION_VALUE
    }

	public int id;
	public int tier;
	public int ability_type;
	public float ability_multiplier;
	public int ability_duration;
	public int ability_cooldown;
	public string name;
	public int avatar;

	public Manager(int _id, int _tier, int _ability_type, float _ability_multiplier, int _ability_duration, int _ability_cooldown, string _name, int _avatar)
	{
		id = _id;
		tier = _tier;
		ability_type = _ability_type;
		ability_multiplier = _ability_multiplier;
		ability_duration = _ability_duration;
		ability_cooldown = _ability_cooldown;
		name = _name;
		avatar = _avatar;
	}
    public Manager() { }
}
