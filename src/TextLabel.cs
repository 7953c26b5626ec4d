/*
 * Wraps a 3D text prefab, instantiated as a child, and applies the configured material, color,
 * font, scale and position to it. Awake builds it. Setting Text applies scale, position and
 * optional wrapping again, and treats the value as a locale ID when textFromLocal is set.
 */
using UnityEngine;

/**
 * TextLabel represents a 3D text in our scene.
 * Loads up a 3DText prefab and allows you to play around with it programatically.
 */
public class TextLabel : MonoBehaviour {

    private GameObject buttonText;
    private StringSizePair local;
    public string text = string.Empty;  //Default
    public bool textFromLocal = false;  //Default
    public int characterSize = 28;  //Default
    public Vector2 position = new Vector2(0.0f, 0.0f);  //default
    public string textMeshPrefab = "Prefabs/ButtonText";
    public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    // Material for these textmeshes with the text shadow shader
    public Material material;
    public Font font;

    public bool WrapText;
    public float MaxWidth;

    public TextMesh textMesh { get; private set; }

    /// <summary>
    /// Localized text uses its entry's font scale; plain text reads characterSize as hundredths, so
    /// 28 gives 0.28.
    /// </summary>
    private float LocalizationSize() {
        return textFromLocal ? local.FontScale() : characterSize/100.0f;
    }

    private void InvalidateTextWrapping() {
        if (WrapText) {
            StringUtils.WrapText(textMesh, MaxWidth);
        }
    }

    private void RepositionAndResize() {
        float size = LocalizationSize();
        buttonText.transform.localScale = new Vector3(size, size, 1.0f);
        buttonText.transform.localPosition = new Vector3(position.x, position.y, 0.0f);
        InvalidateTextWrapping();
    }

    public string Text {
        get { return textMesh.text; }
        // When textFromLocal is set, value is a locale ID, and the stored entry also drives the
        // scale in LocalizationSize.
        set {
            if (textFromLocal) {
                local = LocalizationManager.GetInstance().GetLocalizedText(value);
                textMesh.text = local.str;
            } else {
                textMesh.text = value;
            }
            RepositionAndResize();
        }
    }

    // Color of the text.
    public Color Color {
        get { return color; }
        set {
            color = value;
            textMesh.renderer.material.color = color;
        }
    }

    // text from the localization whatsitamajig
    public bool TextFromLocal {
        get { return textFromLocal; }
        // Changing this does not apply the current text again; it takes effect on the next Text
        // assignment.
        set { textFromLocal = value; }
    }

    /// <summary>
    /// Greys the text with luminance weights 0.3, 0.59 and 0.11 and keeps alpha; pure red (1,0,0)
    /// becomes grey 0.3. Setting it to false restores the stored color. Does nothing until Init has
    /// created the text mesh.
    /// </summary>
    public bool Disabled {
        set {
            if (textMesh != null) {
                if (value) {
                    Vector3 vcolor = new Vector3(color.r, color.g, color.b);
                    Vector3 scalev = new Vector3(0.3f, 0.59f, 0.11f);
                    float sum = Vector3.Dot(vcolor, scalev);
                    textMesh.renderer.material.color = new Color(sum, sum, sum, color.a);
                } else {
                    textMesh.renderer.material.color = color;
                }
            }
        }
    }

    public bool Visible {
        set {
            textMesh.gameObject.active = value;
        }
    }

    void Awake() {
        Init();
    }

    private void Init() {
        buttonText = (GameObject)Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab));
        textMesh = buttonText.GetComponent(typeof(TextMesh)) as TextMesh;

        textMesh.renderer.material = material;
        textMesh.renderer.material.color = color;

        textMesh.font = font;

        buttonText.transform.parent = gameObject.transform;
        textMesh.gameObject.layer = buttonText.layer;

        // Goes through the Text setter so the initial text, scale and position are applied
        // together.
        Text = text;
    }

    /// <summary>
    /// Destroys the old child first, so repeated calls do not leave extra text objects behind.
    /// </summary>
    public void Recreate() {
        if (buttonText != null) {
            Destroy(buttonText);
        }
        Init();
    }
}
