/*
 * Serializable entity that wraps one RequirementVersion, which holds a version string, need_update
 * and review flags, and an api_server string.
 */
#pragma warning disable 618, 1591

using P31RestKit;
using Y3.Entities;

[System.Serializable]
public class RequirementVersionEntity : BaseEntity<RequirementVersionEntity>
{

    public RequirementVersion requirement_version;

    [System.Serializable]
    public class RequirementVersion
    {

        /// <summary>
        /// These members are auto-properties, not public fields like the rest of this entity.
        /// </summary>
        public string version { get; set; }

        public bool need_update { get; set; }

        public bool review { get; set; }

        public string api_server { get; set; }

    } // RequirementVersion

} // RequirementVersionEntity
