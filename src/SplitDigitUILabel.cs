/*
 * Shows an integer across a row of UILabels, one digit each, with index 0 as the ones place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>Script emulating a split-flap display using digits.</summary>
public class SplitDigitUILabel : MonoBehaviour
{
    /// <summary>
    /// Collection of digit game objects.
    /// </summary>
    [SerializeField]
    private List<UILabel> _digits;

    /// <summary>
    /// Current value.
    /// </summary>
    private int _value;
  
    /// <summary>
    /// Table used to convert digit to character sidable.
    /// </summary>
    private static readonly string[] DigitTable =
        new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

    #region Properties

    /// <summary>Set value to display.</summary>
    public int Value
    {
        get { return _value; }
        set 
        {
            _value = value; 
            int length = 0;
            // Takes digits least significant first: 407 on five labels writes 7, 0, 4 to indices
            // 0–2, then the padding loop zeros indices 3 and 4. Zero or negative values skip this
            // loop and show all zeros. The value needs no more digits than there are labels.
            while (value > 0)
            {
                int digit = value % 10;
                value /= 10;

                Set(length++, digit);
			}

			while (length < _digits.Count)
			{
				Set(length++, 0);
			}
        }
    }

    #endregion

    /// <summary>
    /// Set value of digit.
    /// </summary>
    /// <param name="index">Index</param>
	/// <param name="digit">Digit</param>
    public void Set(int index, int digit)
    {
        // digit must be 0–9 and index a valid label position.
        _digits[index].text = DigitTable[digit];
    }
}
