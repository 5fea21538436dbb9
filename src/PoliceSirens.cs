/*
 * Makes two lamp renderers flash in opposite phase by setting their emission colours every frame
 * from a sine of time, so one glows brightest while the other is dark.
 */
using UnityEngine;

public class PoliceSirens : MonoBehaviour
{
    [Header("Настройки объектов")]
    public Renderer blueLightRenderer;
    public Renderer redLightRenderer;

    [Header("Настройки свечения")]
    [ColorUsage(true, true)]
    public Color blueColor = Color.blue;
    [ColorUsage(true, true)]
    public Color redColor = Color.red;
    
    public float maxIntensity = 3f; // Максимальная яркость
    public float flashSpeed = 5f; // Скорость мигания

    /// <summary>
    /// Stay null when the matching renderer is unassigned, which Update checks before each write.
    /// </summary>
    private Material blueMat;
    private Material redMat;

    void Start()
    {
        if (blueLightRenderer != null)
        {
            // Reading material gives this renderer its own material instance, so the colour
            // changes leave other users of the asset alone; the emission keyword is enabled so the
            // colour takes effect.
            blueMat = blueLightRenderer.material;
            blueMat.EnableKeyword("_EMISSION");
        }
            
        if (redLightRenderer != null)
        {
            redMat = redLightRenderer.material;
            redMat.EnableKeyword("_EMISSION");
        }
    }

    void Update()
    {
        // Генерируем значение от 0 до 1 на основе времени
        float t = (Mathf.Sin(Time.time * flashSpeed) + 1f) / 2f;
        
        // Интенсивность для каждого цвета (когда один максимальный - другой минимальный)
        float blueIntensity = t * maxIntensity;
        // Example with maxIntensity 3: at sine 0, t is 0.5 and both glow at 1.5; at sine 1, blue
        // is 3 and red is 0. A full cycle lasts 2π/flashSpeed seconds, about 1.26 s at 5.
        float redIntensity = (1f - t) * maxIntensity;

        if (blueMat != null)
        {
            blueMat.SetColor("_EmissionColor", blueColor * blueIntensity);
        }
        
        if (redMat != null)
        {
            redMat.SetColor("_EmissionColor", redColor * redIntensity);
        }
    }
}
