/*
 * Caches one material per shader name so screen effects share materials. Get builds a material on
 * first request and returns that same instance on later calls. Dispose destroys every cached
 * material and empties the cache.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
			Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
				var shader = Shader.Find(shaderName);
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

				// The name keeps only the text after the last slash, so "Hidden/Foo" becomes
				// "PostFX - Foo". With no slash, LastIndexOf gives -1 and the whole shader name is
				// kept.
				material = new Material(shader)
				{
					name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
					hideFlags = HideFlags.DontSave
				};

				m_Materials.Add(shaderName, material);
            }
            return material;
        }

        #region IDisposable

        public void Dispose()
        {
            foreach (var mat in m_Materials)
                GraphicsUtils.Destroy(mat.Value);
            m_Materials.Clear();
        }

        #endregion
    }
}
