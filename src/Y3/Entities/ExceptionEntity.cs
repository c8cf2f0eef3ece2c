/*
 * Maps an error reply's fields; with no configs entry, its request helpers throw on lookup.
 */
using UnityEngine;

namespace Y3.Entities
{
    public class ExceptionEntity : BaseEntity<ExceptionEntity>
    {
        public int status_code;
        public string message;
        public string target_scene;
        public DialogType dialog_type;
    }
}
