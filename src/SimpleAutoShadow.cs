using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode so the shadow child is built and visible in the editor, not only at play time.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class SimpleAutoShadow : MonoBehaviour
{
    [Header("Настройки тени")]
    public Color shadowColor = new Color(0, 0, 0, 0.3f); // Стандартный цвет тени
    public Vector2 offset = new Vector2(0, -4);          // Смещение вниз
    public float scaleIncrease = 1.05f;                  // Увеличение на 5%

    private GameObject shadowObj;
    private Image shadowImage;
    private RectTransform shadowRect;
    private Image sourceImage;

    void OnEnable()
    {
        BuildShadow();
    }

    // Срабатывает при любых изменениях в Инспекторе
    void OnValidate()
    {
        BuildShadow();
    }

    private void BuildShadow()
    {
        // RequireComponent guarantees the Image exists, so sourceImage is not null here.
        sourceImage = GetComponent<Image>();

        // 1. Ищем дочерний объект тени по имени
        Transform existingShadow = transform.Find("AutoShadow_Object");
        
        // Reusing a child found by name prevents a new shadow each time OnEnable or OnValidate
        // runs.
        if (existingShadow == null)
        {
            shadowObj = new GameObject("AutoShadow_Object");
            shadowObj.transform.SetParent(transform);
            // UI draws earlier siblings first, so first position puts the shadow under the
            // parent's children.
            shadowObj.transform.SetAsFirstSibling(); // Ставим первым, чтобы была ПОД кнопкой
        }
        else
        {
            shadowObj = existingShadow.gameObject;
        }

        // 2. Получаем или добавляем нужные компоненты
        shadowRect = shadowObj.GetComponent<RectTransform>();
        // Adding an Image would also add a RectTransform, but this is created first so anchors can
        // be set.
        if (shadowRect == null) shadowRect = shadowObj.AddComponent<RectTransform>();
        shadowImage = shadowObj.GetComponent<Image>();
        if (shadowImage == null) shadowImage = shadowObj.AddComponent<Image>();

        // 3. Подгоняем размер под родителя + scale
        shadowRect.anchorMin = new Vector2(0, 0);
        // Stretch anchors make the shadow match the parent's size; scale 1.05 then enlarges it 5%
        // around the centered pivot.
        shadowRect.anchorMax = new Vector2(1, 1);
        shadowRect.pivot = new Vector2(0.5f, 0.5f);
        shadowRect.sizeDelta = Vector2.zero;
        
        // With stretch anchors and zero sizeDelta, this offset shifts the shadow, default 4 units
        // down.
        shadowRect.anchoredPosition = offset;
        shadowRect.localScale = new Vector3(scaleIncrease, scaleIncrease, 1f);

        // 4. Синхронизируем картинку и цвет
        shadowImage.sprite = sourceImage.sprite;
        // Copying the type keeps sliced sprites slicing the same way as the source.
        shadowImage.type = sourceImage.type;
        shadowImage.color = shadowColor;

        // Тень не должна ловить клики мыши
        shadowImage.raycastTarget = false; 
    }

    // Если выключить компонент AutoShadow, он и тень удалит
    void OnDisable()
    {
        // DestroyImmediate is used because this can run in edit mode, where Destroy is not
        // allowed.
        if (shadowObj != null)
        {
            DestroyImmediate(shadowObj);
        }
    }
}
