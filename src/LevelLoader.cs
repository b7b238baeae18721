using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Every weapon preset under Resources/Weapons.
    /// </summary>
    public static WeaponPreset[] AllWeapons()
    {
        return Resources.LoadAll<WeaponPreset>("Weapons");
    }

    /// <summary>
    /// The preset whose weapon name matches, or null.
    /// </summary>
    public static WeaponPreset GetWeaponByName(string name)
    {
        foreach (WeaponPreset w in AllWeapons())
        {
            if (w.name == name)
            {
                return w;
            }
        }
        return null;
    }
}
