/*
 * Plain data holder for a title, an icon source and a target type, settable only within this
 * assembly.
 */
using System;
using Xamarin.Forms;

namespace Solmenix
{
    public class MasterPageItem
    {
        public string Title { get; internal set; }

        public string IconSource { get; internal set; }

        public Type TargetType { get; internal set; }
    }
}
