/*
 * Keeps the designer camera across scene loads and, on Direct3D, shifts it by half a unit.
 */
using UnityEngine;

public class LevelDesignerCamera : MonoBehaviour
{
    void Awake()
    {
        Object.DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (GraphicUtils.IsDirect3D == true)
        {
            camera.transform.Translate(-0.5f, -0.5f, 0.0f);
        }
    }
}
