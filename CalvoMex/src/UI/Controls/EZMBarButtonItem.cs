/*
 * Makes bar buttons render through a custom link control: EZMBarButtonItem creates
 * EZMBarButtonItemLink objects, and each link builds an EZMBarButtonItemLinkControl for itself.
 * The same link-to-control pairing is also registered with the shared default creator.
 */
using System;
using DevExpress.Xpf.Bars;

namespace CalvoMex.UI.Controls
{
    public class EZMBarButtonItemLinkControl : BarButtonItemLinkControl
    {
        public EZMBarButtonItemLinkControl() { }
        public EZMBarButtonItemLinkControl(EZMBarButtonItemLink link) : base(link) { }
    }

    public class EZMBarButtonItemLink : BarButtonItemLink
    {
        protected override IBarItemLinkControl CreateBarItemLinkControl()
        {
            return new EZMBarButtonItemLinkControl(this);
        }
    }

    public class EZMBarButtonItem : BarButtonItem
    {
        protected override Type GetLinkType()
        {
            return typeof(EZMBarButtonItemLink);
        }
        /// <summary>
        /// The static constructor runs once, before the first instance is made or any static member
        /// is used, so this registration comes before any link this type creates.
        /// </summary>
        static EZMBarButtonItem()
        {
            BarItemLinkControlCreator.Default.RegisterObject(typeof(EZMBarButtonItemLink), typeof(EZMBarButtonItemLinkControl),
                link => { return new EZMBarButtonItemLinkControl((EZMBarButtonItemLink)link); });
        }

        public override BarItemLink CreateLink(bool isPrivate)
        {
            return new EZMBarButtonItemLink();
        }
        public override BarItemLink CreateLink()
        {
            return new EZMBarButtonItemLink();
        }
    }
}
