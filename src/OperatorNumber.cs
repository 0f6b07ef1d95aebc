/*
 * Compares an integer against a value given as text, using a named operator; the behavior
 * conditions use it.
 */
using System;
using UnityEngine;

public class OperatorNumber
{
    public static bool operate(int number, string symbol, string valueString)
    {
        switch(symbol)  
        {  
            case ">":  
                return number > int.Parse(valueString); 
            case ">=":  
                return number >= int.Parse(valueString);  
            case "<":  
                return number < int.Parse(valueString);  
            case "<=":  
                return number <= int.Parse(valueString);  
            case "==":  
                return number == int.Parse(valueString);  
            case "!=":  
                return number != int.Parse(valueString);
            // An inclusive range written as two comma-separated numbers: "2,5" passes for 2
            // through 5. Values that do not parse make int.Parse throw.
            case "between":
                string[] between = valueString.Split(new char[] { ',' });
                return number >= int.Parse(between[0]) && number <= int.Parse(between[1]);
            default:  
                Debug.LogError( "[OperatorNumber][operate] Behavior condition operator, not supported symbl: " + symbol );
                return false;  
        }  
    }
}
