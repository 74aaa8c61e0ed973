/*
 * Holds a shop character's id, lock state and prices. A locked character is drawn in shaderBlack
 * on every mesh, and an unlocked one in the legacy Diffuse shader found in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
    public string id = "001";

    public string name = "Character";
    [HideInInspector]
    public bool isLock = false;

    public bool IsAdsSell = false;

    public bool IsOnlyAds = false;

    public string priceFormat = string.Empty;

    public bool IsOnlyKey = false;

    public int keyPrice = 15;

    public int AdsPrice = 5;

    public List<MeshRenderer> charMeshes;

    public Shader shaderBlack;

    private Shader shaderNormal;

    private float rotateSpeed = 1f;

    private void Awake()
    {
        shaderNormal = Shader.Find("Legacy Shaders/Diffuse");
        UpdateCharacter();
    }

    private void Update()
    {
        if (isLock)
        {
            return;
        }

        // After SpeedUp sets it to 10, rotateSpeed falls by 0.05 per frame back to 1, which takes
        // about 180 frames; while locked, it stays where it was.
        if (rotateSpeed > 1)
        {
            rotateSpeed -= 0.05f;
        }
        else if (isLock)
        {
            rotateSpeed = 1f;
        }
        else
        {
            rotateSpeed = 1f;
        }
    }

    public void SpeedUp()
    {
        rotateSpeed = 10;
    }

    public void UpdateCharacter()
    {
        if (charMeshes == null)
        {
            return;
        }
        if (isLock)
        {
            for (int index = 0; index < charMeshes.Count; index++)
            {
                // Setting a shader through .material gives each renderer its own material copy, so
                // other users of the shared material keep their shader.
                charMeshes[index].material.shader = shaderBlack;
            }
        }
        else
        {
            for (int index = 0; index < charMeshes.Count; index++)
            {
                charMeshes[index].material.shader = shaderNormal;
            }
        }
    }
}
