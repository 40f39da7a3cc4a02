using UnityEngine;

/// <summary>
/// The player's saved data. Values are read from PlayerPrefs when it is made.
/// </summary>
public class UserData
{
    private const string BoughtKey = "Bought_";
    private const string RecordKey = "Record_";

    public SavedInt Coins { get; private set; }
    public SavedInt GoalIndex { get; private set; }
    public SavedFloat GoalValue { get; private set; }
    public SavedInt PlayedTime { get; private set; }
    public SavedBool SlowMo { get; private set; }

    public UserData()
    {
        Coins = new SavedInt("Coins");
        GoalIndex = new SavedInt("GoalIndex");
        GoalValue = new SavedFloat("GoalValue");
        PlayedTime = new SavedInt("PlayedTime");
        SlowMo = new SavedBool("SlowMo", true);
    }

    public bool GetItemBuyStatus(string name)
    {
        return PlayerPrefs.GetInt(BoughtKey + name) == 1;
    }

    public void SetAndSaveItemBuyStatus(string name, bool value)
    {
        PlayerPrefs.SetInt(BoughtKey + name, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public int GetLevelRecord(string name)
    {
        return PlayerPrefs.GetInt(RecordKey + name);
    }

    public void SetAndSaveLevelRecord(string name, int value)
    {
        PlayerPrefs.SetInt(RecordKey + name, value);
        PlayerPrefs.Save();
    }
}

/// <summary>
/// An int under a PlayerPrefs key; changes stay in memory until saved.
/// </summary>
public class SavedInt
{
    private readonly string _key;

    public int Value { get; private set; }

    public SavedInt(string key)
    {
        _key = key;
        Value = PlayerPrefs.GetInt(key);
    }

    public void Add(int value)
    {
        Value += value;
    }

    public void Save()
    {
        PlayerPrefs.SetInt(_key, Value);
        PlayerPrefs.Save();
    }

    public void SetAndSave(int value)
    {
        Value = value;
        Save();
    }
}

/// <summary>
/// A float under a PlayerPrefs key; Revert drops the changes made since the last save.
/// </summary>
public class SavedFloat
{
    private readonly string _key;

    public float Value { get; private set; }

    public SavedFloat(string key)
    {
        _key = key;
        Revert();
    }

    public void Add(float value)
    {
        Value += value;
    }

    public void Set(float value)
    {
        Value = value;
    }

    public void Save()
    {
        PlayerPrefs.SetFloat(_key, Value);
        PlayerPrefs.Save();
    }

    public void Revert()
    {
        Value = PlayerPrefs.GetFloat(_key);
    }
}

/// <summary>
/// A flag under a PlayerPrefs key, stored as 0 or 1.
/// </summary>
public class SavedBool
{
    public bool Value { get; private set; }

    public SavedBool(string key, bool defaultValue)
    {
        Value = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) == 1 : defaultValue;
    }
}
