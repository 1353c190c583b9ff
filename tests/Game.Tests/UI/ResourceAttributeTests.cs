/*
 * Checks that ResourceAttribute.GetPath returns a UiResource path prefixed with "Prefabs/", also
 * when only a base class carries the attribute.
 */
using System;
using Assets.Scripts.Game.Attributes;
using Xunit;

namespace Game.Tests.UI
{
    public class ResourceAttributeTests
    {
        [UiResource("CityMap/UiCityMap")]
        private class Screen
        {
        }

        /// <summary>
        /// Has no attribute of its own, so GetPath must find the one on Screen.
        /// </summary>
        private class DerivedScreen : Screen
        {
        }

        [Fact]
        public void UiResourcePathIsUnderPrefabsAndInherited()
        {
            Assert.Equal("Prefabs/CityMap/UiCityMap", ResourceAttribute.GetPath<UiResourceAttribute>(typeof(Screen)));
            Assert.Equal("Prefabs/CityMap/UiCityMap", ResourceAttribute.GetPath<UiResourceAttribute>(typeof(DerivedScreen)));
        }

        [Fact]
        public void TypeWithoutResourceThrows()
        {
            // A type without the attribute makes GetPath throw NullReferenceException instead of
            // returning null.
            Assert.Throws<NullReferenceException>(() => ResourceAttribute.GetPath<UiResourceAttribute>(typeof(string)));
        }
    }
}
