using UnityEngine;

/// <summary>
/// Difficulty is read lazily from PlayerPrefs, treating 0 as not loaded and values outside 1..2 as
/// 1.
/// </summary>
public class Difficulty
{
    static int _value;
    public static int Value { get
        {
                if(_value == 0)
            {
                _value = PlayerPrefs.GetInt("difficulty");
                if(_value < 1 || _value > 2)
                {
                    _value = 1;
                }
            }
            return _value;
        } set {
            _value = value;
            // The setter saves any value unchecked; storing 0 makes the next read reload.
            PlayerPrefs.SetInt("difficulty", value);
        } }
}
