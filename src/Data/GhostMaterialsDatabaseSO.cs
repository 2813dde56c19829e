/*
 * Maps every shared material slot of a renderer to an entry of a table that pairs a default
 * material with a ghost material, then returns either the ghost side or the default side for each
 * slot. Both lookup methods use the same matching. Each slot name has " (Instance)" removed. The
 * search starts from the first table entry, and name matches overwrite that choice. A direct
 * reference match with an entry's default material ends the search. The result keeps renderer slot
 * order, with one element per slot.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    [CreateAssetMenu(menuName = "Databases/Interaction/Ghost Materials Database")]
    public class GhostMaterialsDatabaseSO : DatabaseSO<GhostMaterial>
    {
        [field: SerializeField] public override GhostMaterial[] Elements { get; set; }

        public Material[] GetGhostMaterials(Renderer p_rend)
        {
            List<GhostMaterial> ghostMaterials = new List<GhostMaterial>();

            // An empty or unset table gives an empty array, whatever number of slots the renderer
            // has.
            if (Elements == null || Elements.Length <= 0)
            {
                return ghostMaterials.Select(x => x.GhostMat).ToArray();
            }


            for (int i = 0; i < p_rend.sharedMaterials.Length; i++)
            {
                string name = p_rend.sharedMaterials[i].name.Replace(" (Instance)", "");


                // Entry 0 is the fallback, so a slot that matches nothing still receives a
                // material instead of being skipped.
                GhostMaterial material = Elements[0];

                for (int k = 0; k < Elements.Length; k++)
                {
                    // Later name matches overwrite earlier ones, so the last match wins. For
                    // example, with slot "Wood_Dark" and entries "Wood" then "Wood_Dark", both
                    // match and the second is kept.
                    if (name.Contains(Elements[k].GhostMat.name) || name.Contains(Elements[k].DefaultMat.name))
                    {
                        material = Elements[k];
                    }

                    // A reference match with the default material takes priority and stops the
                    // loop, so later name matches can't replace it.
                    if (p_rend.sharedMaterials[i] == Elements[k].DefaultMat)
                    {
                        material = Elements[k];

                        break;
                    }


                }

                ghostMaterials.Add(material);


            }

            return ghostMaterials.Select(x => x.GhostMat).ToArray();
        }

        /// <summary>
        /// Matching is identical to GetGhostMaterials and only the returned side differs. A slot
        /// already showing a ghost material, found by name, therefore maps back to its paired
        /// default.
        /// </summary>
        public Material[] GetDefaultMaterials(Renderer p_rend)
        {
            List<GhostMaterial> ghostMaterials = new List<GhostMaterial>();

            if (Elements == null || Elements.Length <= 0)
            {
                return ghostMaterials.Select(x => x.DefaultMat).ToArray();
            }

            for (int i = 0; i < p_rend.sharedMaterials.Length; i++)
            {
                string name = p_rend.sharedMaterials[i].name.Replace(" (Instance)", "");


                GhostMaterial material = Elements[0];

                for (int k = 0; k < Elements.Length; k++)
                {
                    if (name.Contains(Elements[k].GhostMat.name) || name.Contains(Elements[k].DefaultMat.name))
                    {
                        material = Elements[k];
                    }

                    if (p_rend.sharedMaterials[i] == Elements[k].DefaultMat)
                    {
                        material = Elements[k];

                        break;
                    }


                }

                ghostMaterials.Add(material);


            }

            return ghostMaterials.Select(x => x.DefaultMat).ToArray();
        }
    }

    [System.Serializable]
    public class GhostMaterial : IDatabaseElement
    {
        /// <summary>
        /// Hidden from the inspector but still serialized, so the ID persists with the asset.
        /// </summary>
        [SerializeField, HideInInspector] private UintID _elementId;

        public UintID ElementID { get => _elementId; set => _elementId = value; }
        /// <summary>
        /// Derived from the ghost material's name, or empty when none is assigned.
        /// </summary>
        public string ElementName { get => GhostMat != null ? GhostMat.name : string.Empty; }

        public Material DefaultMat;

        public Material GhostMat;

    }
}
