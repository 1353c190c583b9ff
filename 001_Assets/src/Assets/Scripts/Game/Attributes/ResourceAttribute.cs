using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Game.Attributes
{
    /// <summary>
    ///   Describes path for UI resource
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ResourceAttribute : Attribute
    {
        #region Public Members

        /// <summary>
        ///   Path for resource
        /// </summary>
        public readonly String Path;

        public ResourceAttribute(String path)
        {
            this.Path = path;
        }

        /// <summary>
        /// Looks up attributes with inherit set to true, so a type can take its path from a base
        /// class.
        /// </summary>
        public static List<T> GetResourceAttributes<T>(Type info) where T : ResourceAttribute
        {
            var attributes = info.GetCustomAttributes(true);
            return attributes.OfType<T>().Select(uiAttribute => uiAttribute).ToList();
        }

        /// <summary>
        /// Returns the first matching attribute's path. A type without one throws instead of
        /// returning null.
        /// </summary>
        public static String GetPath<T>(Type type) where T : ResourceAttribute
        {
            var resAttributes = GetResourceAttributes<T>(type);
            var uiAttribute = resAttributes.FirstOrDefault();

            if (uiAttribute == null)
            {
                throw new NullReferenceException("Cant find <color=brown>" + typeof(T).Name + "</color> in " + type);
            }

            return uiAttribute.Path;
        }

        #endregion Public Members
    }

    /// <summary>
    ///   Describes path for UI resource
    /// </summary>
    public class UiResourceAttribute : ResourceAttribute
    {
        #region Public Members

        /// <summary>
        ///   Path for UI resource
        /// </summary>
        public UiResourceAttribute(String path) : base("Prefabs/" + path)
        {
        }

        #endregion
    }

    /// <summary>
    ///   Describes UI properties for UI element
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UiAttribute : Attribute
    {
    }

    /// <summary>
    ///   Create Ui element with back buttons disabled
    /// </summary>
    public class UiBackButtonDisabledAttribute : UiAttribute
    {
    }

    /// <summary>
    ///   Create Ui element with back buttons ignored
    /// </summary>
    public class UiBackButtonIgnoreAttribute : UiAttribute
    {
    }

    /// <summary>
    ///   Create Ui element with top panel disabled
    /// </summary>
    public class UiTopPanelDisabledAttribute : UiAttribute
    {
    }

    /// <summary>
    ///   Create Ui element with top panel ignored
    /// </summary>
    public class UiTopPanelIgnoreAttribute : UiAttribute
    {
    }
}
