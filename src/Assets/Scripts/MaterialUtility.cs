/*
 * Copies a level's lighting settings into global shader properties, taken either from the current
 * level or from a given Lighting value.
 */
using UnityEngine;

public class MaterialUtility {

    // Updates all materials in the scene using custom shaders
    public static void UpdateMaterialParameters() {
        // Any exception, such as no manager or current level existing yet, is swallowed, so a call
        // made too early does nothing.
        try {
            Level.Lighting lightParameters = LevelManager.instance.currentLevel.lightParameters;
            Shader.SetGlobalTexture("_BRDFTex", lightParameters.lightmap);
            Shader.SetGlobalVector("_LightOffset", lightParameters.lightOffset);
            Shader.SetGlobalFloat("_Fog", lightParameters.fog);
            Shader.SetGlobalColor("_FogColor", lightParameters.fogColor);
            Shader.SetGlobalVector("_LightDir", lightParameters.lightDir);
        } catch {

        }
    }


    /// <summary>
    /// Same writes without the lookup or the catch, for callers that already hold a Lighting value.
    /// </summary>
    public static void UpdateMaterialParameters(Level.Lighting l) {
        Shader.SetGlobalTexture("_BRDFTex", l.lightmap);
        Shader.SetGlobalVector("_LightOffset", l.lightOffset);
        Shader.SetGlobalFloat("_Fog", l.fog);
        Shader.SetGlobalColor("_FogColor", l.fogColor);
        Shader.SetGlobalVector("_LightDir", l.lightDir);
    }

}
