/*
 * Loads manager definitions for three groups from JSON files in StreamingAssets and serves lookups
 * by 1-based ID or by name. A persistent singleton loads all three synchronously in Start and then
 * sets the flag read by finishedLoading. ManagersItem and ManagersArray mirror the JSON layout so
 * JsonUtility can parse it, and each parsed item is copied into a Manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

[System.Serializable]
public class ManagersItem 
{
	public int id;
	public int tier;
	public int ability_type;
	public float ability_multiplier;
	public int ability_duration;
	public int ability_cooldown;
	public string name;
	public int avatar;
}

/// <summary>
/// JsonUtility cannot parse a bare top-level array, so the file's list sits under a managers field.
/// </summary>
[System.Serializable]
public class ManagersArray 
{
  public ManagersItem[] managers;
}

public class ManagerLoader : MonoBehaviour
{
	public enum MANAGER_TYPE
	{
		GROUND_FLOOR,
		ELEVATOR,
		FLOOR
	};
	public static ManagerLoader Instance { get; private set; }

    private bool m_loadFinished = false;
    
    public Manager[] GroundFloorManagers;
    public Manager[] ElevatorManagers;
    public Manager[] FloorManagers;

    void Start()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
        	Instance = this;
            m_loadFinished = false;
            loadManagers();
            DontDestroyOnLoad(this.gameObject);
        }
    }

    private void loadManagers()
    {
		// The arrays created here only supply the lengths 7, 7 and 25. loadFromJson returns fresh
		// arrays that replace them.
		GroundFloorManagers = new Manager[7];
		GroundFloorManagers = loadFromJson("Door_Managers.json", GroundFloorManagers.Length);
		ElevatorManagers = new Manager[7];
		ElevatorManagers = loadFromJson("Elevator_Managers.json", ElevatorManagers.Length);
		FloorManagers = new Manager[25];
		FloorManagers = loadFromJson("Floor_Managers.json", FloorManagers.Length);
		m_loadFinished = true;
    }

	/// <summary>
	/// Returns an array of the given length, filled from index 0 in file order. Slots past the
	/// file's entries keep their default value.
	/// </summary>
	private Manager[] loadFromJson(string managerDataFileName, int length)
	{
		Manager[] result = new Manager[length];
		
		string filePath = Path.Combine(Application.streamingAssetsPath, managerDataFileName);
		string dataAsJson = string.Empty;
		// On WebGL, StreamingAssets is read through a web request instead of the file system, and
		// the empty loop waits until the request completes.
		if(Application.platform == RuntimePlatform.WebGLPlayer)
		{
			WWW www = new WWW(filePath);
			while(!www.isDone)
			{

			}
			dataAsJson = www.text;
		}
		else
		{
			dataAsJson = File.ReadAllText(filePath);
		}

		ManagersArray managersData = JsonUtility.FromJson<ManagersArray>(dataAsJson);
		for (int i = 0; i < managersData.managers.Length; i++)
		{
			result[i] = new Manager(managersData.managers[i].id, managersData.managers[i].tier,
									managersData.managers[i].ability_type, managersData.managers[i].ability_multiplier,
									managersData.managers[i].ability_duration, managersData.managers[i].ability_cooldown,
									managersData.managers[i].name, managersData.managers[i].avatar);
		}
		return result;
 	}
	
    /// <summary>
    /// True once Start has loaded all three groups.
    /// </summary>
    public bool finishedLoading() { return m_loadFinished; }
    
    /// <summary>
    /// IDs are 1-based, so ID 1 reads index 0.
    /// </summary>
    public Manager getManagerValuesForId(MANAGER_TYPE type, int managerId)
    {
        Manager result = new Manager();
        switch(type)
        {
            case MANAGER_TYPE.GROUND_FLOOR:
                result = GroundFloorManagers[managerId - 1];
                break;
            case MANAGER_TYPE.ELEVATOR:
                result = ElevatorManagers[managerId - 1];
                break;
            case MANAGER_TYPE.FLOOR:
                result = FloorManagers[managerId - 1];
                break;
        }
        return result;
    }

	/// <summary>
	/// Compares names with string.CompareTo, which is culture-sensitive. If several managers match,
	/// the last one wins, and with no match the new Manager created at the start is returned.
	/// </summary>
	public Manager getManagerValuesForName(MANAGER_TYPE type, string name)
	{
		Manager result = new Manager();
		switch(type)
		{
			case MANAGER_TYPE.GROUND_FLOOR:
				for(int i = 0; i < GroundFloorManagers.Length; i++)
				{
					if(GroundFloorManagers[i].name.CompareTo(name) == 0)
					{
						result = GroundFloorManagers[i];
					}
				}
				break;
			case MANAGER_TYPE.ELEVATOR:
				for(int i = 0; i < ElevatorManagers.Length; i++)
				{
					if(ElevatorManagers[i].name.CompareTo(name) == 0)
					{
						result = ElevatorManagers[i];
					}
				}
				break;
			case MANAGER_TYPE.FLOOR:
				for(int i = 0; i < FloorManagers.Length; i++)
				{
					if(FloorManagers[i].name.CompareTo(name) == 0)
					{
						result = FloorManagers[i];
					}
				}
				break;
		}
		return result;
	}
}
