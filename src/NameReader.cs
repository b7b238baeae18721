/*
 * Loads the NameList text resource and splits it into lines. RandomName takes the last section
 * headed by the upper-cased species in brackets and returns a random line from it, or a fixed
 * fallback string on any failure.
 */
using UnityEngine;

public class NameReader : MonoBehaviour
{
    public static string NameList()
	{
        return Resources.Load<TextAsset>("NameList").text;
    }
    public static string[] ReadNamesFromFile()
	{
        return NameList().Split('\n');
	}
    public static string RandomName(string species)
	{
        try
        {
            species = species.ToUpper();
            string s = NameList();
            s = s.Substring(s.LastIndexOf("[" + species + "]"));
            // If the section is the file's last one, no later "[" exists, so Substring throws and
            // the fallback is returned.
            s = s.Substring(0, s.IndexOf("[", 1));
            string[] names = s.Split('\n');
            // The range skips index 0, which is the header, and the last piece, which is the text
            // after the section's final newline.
            return names[Random.Range(1, names.Length - 1)];
        }
        catch
        {
            return "GLITCH GOD 3000 HAS ACTIVATED HIS HOLY SPELL";
        }
	}
}
