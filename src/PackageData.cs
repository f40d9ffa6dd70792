/*
 * A package type that adds nothing to ItemPackData. PackageStoreItem casts its item to this type.
 */
using UnityEngine;

public class PackageData : ItemPackData
{
    
}
