using System.Globalization;
using System.Reflection;

/// <summary>
/// Base class of every save file. One object wraps one WSPlayerPrefs file: InitValues sets the
/// defaults, then each public field is read from the file under its own name. Save writes them back.
/// Supported field types are int, float, string, bool, int[] and string[]; other fields are left out.
/// </summary>
public abstract class SavableData
{
    private WSPlayerPrefs mPrefs;

    protected SavableData(WSPlayerPrefs prefs)
    {
        mPrefs = prefs;
        // Runs before the subclass constructor body, but after its field initializers.
        InitValues();
        Load();
    }

    /// <summary>
    /// Sets every saved field to its default value. Values found in the file then replace them.
    /// </summary>
    protected abstract void InitValues();

    /// <summary>
    /// True when the file had a line without '=' or a value that could not be read. Save clears it,
    /// since the file is then written again from valid values.
    /// </summary>
    public bool IsCorrupted { get; private set; }

    private void Load()
    {
        bool arrayCorrupted = false;
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string key = field.Name;
            if (field.FieldType == typeof(int))
            {
                field.SetValue(this, mPrefs.GetInt(key, (int)field.GetValue(this)));
            }
            else if (field.FieldType == typeof(float))
            {
                field.SetValue(this, mPrefs.GetFloat(key, (float)field.GetValue(this)));
            }
            else if (field.FieldType == typeof(string))
            {
                field.SetValue(this, mPrefs.GetString(key, (string)field.GetValue(this)));
            }
            else if (field.FieldType == typeof(bool))
            {
                field.SetValue(this, mPrefs.GetInt(key, (bool)field.GetValue(this) ? 1 : 0) != 0);
            }
            else if (field.FieldType == typeof(int[]))
            {
                // One line per array, e.g. "Gold = 0,1,1,0". The array keeps the length InitValues
                // gave it: extra values are dropped and missing ones keep their default.
                int[] array = (int[])field.GetValue(this);
                string text = mPrefs.GetString(key);
                if (text.Length == 0)
                {
                    continue;
                }
                string[] values = text.Split(',');
                for (int i = 0; i < array.Length && i < values.Length; i++)
                {
                    if (!int.TryParse(values[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out array[i]))
                    {
                        array[i] = 0;
                        arrayCorrupted = true;
                    }
                }
            }
            else if (field.FieldType == typeof(string[]))
            {
                // One line per element, e.g. "GameStateBuildings_3 = ...", since the strings may
                // hold any separator. Elements without a line keep their default.
                string[] array = (string[])field.GetValue(this);
                for (int i = 0; i < array.Length; i++)
                {
                    if (mPrefs.HasKey(key + "_" + i))
                    {
                        array[i] = mPrefs.GetString(key + "_" + i);
                    }
                }
            }
        }
        IsCorrupted = mPrefs.IsCorrupted || arrayCorrupted;
    }

    /// <summary>
    /// Writes every saved field to the file.
    /// </summary>
    public virtual void Save()
    {
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string key = field.Name;
            if (field.FieldType == typeof(int))
            {
                mPrefs.SetInt(key, (int)field.GetValue(this));
            }
            else if (field.FieldType == typeof(float))
            {
                mPrefs.SetFloat(key, (float)field.GetValue(this));
            }
            else if (field.FieldType == typeof(string))
            {
                mPrefs.SetString(key, (string)field.GetValue(this));
            }
            else if (field.FieldType == typeof(bool))
            {
                mPrefs.SetInt(key, (bool)field.GetValue(this) ? 1 : 0);
            }
            else if (field.FieldType == typeof(int[]))
            {
                int[] array = (int[])field.GetValue(this);
                string[] values = new string[array.Length];
                for (int i = 0; i < array.Length; i++)
                {
                    values[i] = array[i].ToString(CultureInfo.InvariantCulture);
                }
                mPrefs.SetString(key, string.Join(",", values));
            }
            else if (field.FieldType == typeof(string[]))
            {
                // Unused (null) elements get no line, and a line left from an earlier save is
                // removed.
                string[] array = (string[])field.GetValue(this);
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] != null)
                    {
                        mPrefs.SetString(key + "_" + i, array[i]);
                    }
                    else if (mPrefs.HasKey(key + "_" + i))
                    {
                        mPrefs.DeleteKey(key + "_" + i);
                    }
                }
            }
        }
        IsCorrupted = false;
    }

    /// <summary>
    /// Gives the file a new name under the save folder (see WSPlayerPrefs.Move). An existing file is
    /// moved; later saves go to the new name.
    /// </summary>
    public void Move(string name)
    {
        mPrefs.Move(name);
    }
}
