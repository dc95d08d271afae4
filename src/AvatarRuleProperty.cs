/*
 * Keeps a list of integer values that count as exclusive and answers membership checks against it.
 * The list is filled from string arrays, skipping entries that do not parse as int and keeping
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvatarRuleProperty
{

	public AvatarRuleProperty ()
	{
	}

    public List<int> mExclusiveValues =new List<int>();
    public void AddExclusiveValue(string[] exclusiveValue)
    {
        int value;
        for (int i = 0; i < exclusiveValue.Length; i++)
        {
            if (int.TryParse(exclusiveValue[i], out value))
            {
                mExclusiveValues.Add(value);
            }
        }   
        
    }

    public bool IsExclusive(int checkValue)
    {
        return mExclusiveValues.Contains(checkValue);
    }
}
