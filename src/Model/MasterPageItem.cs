/*
 * Pairs a display title and icon source with a target Type.
 */
using System;

namespace ralvoria.Model
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }

}
