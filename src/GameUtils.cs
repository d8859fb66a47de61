/*
 * Packs three bools into one byte from 0 to 7 and unpacks such a byte again, with the first bool
 * as the highest bit. Unpacking does not return its result: it stores a shared table entry in the
 * static boolContainer field, so callers read that field right after calling
 * DecompressBoolsFromByte3.
 */
using UnityEngine;



public class GameUtils : MonoBehaviour
{

    //helper for compressing bools into bytes and vice versa
    //three bools give 8 states = 0-7
    public static BoolContainer[] boolContainers = {
                                                    new BoolContainer(false,false,false),
                                                    new BoolContainer(false,false,true),
                                                    new BoolContainer(false,true,false),
                                                    new BoolContainer(false,true,true),
                                                    new BoolContainer(true,false,false),
                                                    new BoolContainer(true,false,true),
                                                    new BoolContainer(true,true,false),
                                                    new BoolContainer(true,true,true)
                                                };


    /// <summary>
    /// This is the result of the last DecompressBoolsFromByte3 call. It points at an entry of
    /// boolContainers, so writing its fields also changes that table entry.
    /// </summary>
    public static BoolContainer boolContainer;


    /// <summary>
    /// The bit weights are b0 = 4, b1 = 2 and b2 = 1; for example, (true, false, true) gives 4 + 1
    /// = 5.
    /// </summary>
    public static byte CompressBoolsToByte3( bool b0, bool b1, bool b2 )
    {
        if ( b0 )
        {
            if ( b1 )
            {
                if ( b2 )
                {
                    return 7;
                }
                else
                {
                    return 6;
                }
            }
            else
            {
                if ( b2 )
                {
                    return 5;
                }
                else
                {
                    return 4;
                }
            }
        }
        else
        {
            if ( b1 )
            {
                if ( b2 )
                {
                    return 3;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                if ( b2 )
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    public static void DecompressBoolsFromByte3(byte source)
    {
        // A source above 7 is outside the table and throws IndexOutOfRangeException.
        boolContainer = boolContainers[source];
    }
}


public class BoolContainer
{
    public bool bool0;
    public bool bool1;
    public bool bool2;

    public BoolContainer(bool b0, bool b1, bool b2)
    {
        bool0 = b0;
        bool1 = b1;
        bool2 = b2;
    }


}
