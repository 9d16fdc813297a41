/*
 * Pushes one colour to the mesh renderers, particle systems, UI images and texts listed on the
 * component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrivaRix.Utilities
{
    public class ColourApplicator : MonoBehaviour
    {
        public List<Color> targetColourObjects;

        public List<Material> targetMaterialObjects;

        public List<MeshRenderer> targetRenderers;

        public List<ParticleSystem> targetParticleSystems;

        public List<Image> targetImages;

        public List<Text> targetText;

        public void ApplyColour (Color targetColour)
        {
            foreach (Color colourObject in targetColourObjects) {

            }

            foreach (Material material in targetMaterialObjects) {

            }

            foreach (MeshRenderer meshRenderer in targetRenderers) {
                // Mesh renderers always get alpha 1; particles, images and texts keep the given
                // alpha.
                Color colour = targetColour;
                colour.a = 1f;

                // Accessing material gives this renderer its own material instance, so other
                // renderers sharing the material are not recoloured.
                meshRenderer.material.SetColor ("_Color", colour);
            }

            foreach (ParticleSystem particles in targetParticleSystems) {
                ParticleSystem.MainModule mainModule = particles.main;
                mainModule.startColor = targetColour;
            }

            foreach (Image image in targetImages) {
                image.color = targetColour;
            }

            foreach (Text text in targetText) {
                text.color = targetColour;
            }
        }
    }
}
