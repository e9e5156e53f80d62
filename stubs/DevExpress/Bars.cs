// Stand-in for DevExpress.Xpf.Bars (DevExpress 22.1): the bar button item, its links and link
// controls, and the registry that makes the control of each kind of link, as CalvoMex's
// EZMBarButtonItem extends them.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
    public interface IBarItemLinkControl
    {
    }

    public class BarItemLink
    {
    }

    public class BarButtonItemLink : BarItemLink
    {
        /// <summary>The control that shows this link, made by the creator registered for its type.</summary>
        protected virtual IBarItemLinkControl CreateBarItemLinkControl()
        {
            return BarItemLinkControlCreator.Default.Create(this);
        }
    }

    public class BarButtonItemLinkControl : Control, IBarItemLinkControl
    {
        public BarButtonItemLinkControl()
        {
        }

        public BarButtonItemLinkControl(BarButtonItemLink link)
        {
            Link = link;
        }

        public BarButtonItemLink Link { get; }
    }

    public class BarButtonItem
    {
        protected virtual Type GetLinkType()
        {
            return typeof(BarButtonItemLink);
        }

        public virtual BarItemLink CreateLink()
        {
            return CreateLink(false);
        }

        public virtual BarItemLink CreateLink(bool isPrivate)
        {
            return (BarItemLink)Activator.CreateInstance(GetLinkType());
        }
    }

    /// <summary>Keeps, for each type of link, the type of its control and how to make it.</summary>
    public class BarItemLinkControlCreator
    {
        public static BarItemLinkControlCreator Default { get; } = new BarItemLinkControlCreator();

        private readonly Dictionary<Type, Func<BarItemLink, IBarItemLinkControl>> creators = new Dictionary<Type, Func<BarItemLink, IBarItemLinkControl>>();

        public void RegisterObject(Type linkType, Type linkControlType, Func<BarItemLink, IBarItemLinkControl> create)
        {
            creators[linkType] = create;
        }

        internal IBarItemLinkControl Create(BarItemLink link)
        {
            return creators.TryGetValue(link.GetType(), out var create) ? create(link) : new BarButtonItemLinkControl(link as BarButtonItemLink);
        }
    }
}
