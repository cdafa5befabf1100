using UnityEngine;

/// <summary>
/// A lamp of a light group; while it is on it shines at lightValue.
/// </summary>
public class LightController : MonoBehaviour
{
    public Light gameLight;
    public int groupId;
    public float lightValue = 1f;

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        if (gameLight.enabled)
            gameLight.intensity = lightValue;
    }
}
