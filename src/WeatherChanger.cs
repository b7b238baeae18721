/*
 * When Activate is called with this object's id, it writes value into GameManager's rain, snow or
 * fog intensity, chosen by type, then calls the matching update.
 */
using UnityEngine;

public class WeatherChanger : MonoBehaviour
{
    /// <summary>
    /// Calls with any other id are ignored, so many changers can share one call.
    /// </summary>
    public int id;
    public int type; // 0 - Rain, 1 - Snow, 2 - Fog;

    /// <summary>
    /// Type values outside 0–2 change nothing.
    /// </summary>
    public float value;

    public void Activate(int idd) {
        if (idd == id) {
            switch (type) {
                case 0:
                    GameManager.main.rainIntensity = value;
                    GameManager.main.UpdateRain();
                    break;
                case 1:
                    GameManager.main.snowIntensity = value;
                    GameManager.main.UpdateSnow();
                    break;
                case 2:
                    GameManager.main.fogIntensity = value;
                    GameManager.main.UpdateFog();
                    break;
            }
        }
    }
}
