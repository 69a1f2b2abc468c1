/*
 * Checks a registry that maps an interface type to a factory for it. Set adds a factory and
 * refuses duplicates, Overwrite replaces one, and Build asks the registered factory for an
 * instance. FillFrom copies another registry's factories in, replacing existing ones only when
 * told to. Factories are refused unless they are registered against an interface that is not
 * disposable.
 */
using System;
using Xunit;

namespace Lantedor.Media.Common.Tests
{
    public interface IWidget
    {
    }

    public interface IDisposableWidget : IDisposable
    {
    }

    public class Widget : IWidget
    {
    }

    public class FactoriesTests
    {
        private sealed class FillableFactories : Factories
        {
            /// <summary>
            /// Exposes the protected FillFrom so that the tests can call it.
            /// </summary>
            public void Fill(IFactories factories, bool overwrite) => FillFrom(factories, overwrite);
        }

        [Fact]
        public void BuildsThroughTheFactorySetForTheInterface()
        {
            var factories = new Factories();
            // New registers a factory that constructs a fresh Widget on each Build.
            factories.Set(Factory.New<Widget, IWidget>());
            Assert.IsType<Widget>(factories.Build<IWidget>());

            var instance = new Widget();
            factories.Overwrite(Factory.FromInstance<IWidget>(instance));
            Assert.Same(instance, factories.Build<IWidget>());

            factories.Overwrite(Factory.FromLambda<Widget, IWidget>(() => new Widget()));
            // A lambda factory runs on every Build, so two calls give two different objects.
            Assert.NotSame(factories.Build<IWidget>(), factories.Build<IWidget>());
        }

        [Fact]
        public void RefusesMissingDuplicateDisposableAndNonInterfaceFactories()
        {
            var factories = new Factories();
            Assert.Throws<FactoryNotSetException>(() => factories.Build<IWidget>());

            factories.Set(Factory.New<Widget, IWidget>());
            Assert.Throws<FactoryAlreadySetException>(() => factories.Set(Factory.FromInstance<IWidget>(new Widget())));
            Assert.Throws<ArgumentNullException>(() => factories.Overwrite<IWidget>(null));
            // Fails for the disposable interface even though the instance is null, so the check is
            // made on the type, not on the object.
            Assert.Throws<ArgumentException>(() => factories.Set(Factory.FromInstance<IDisposableWidget>(null)));
            // The inferred type here is the class Widget, which factories refuse.
            Assert.Throws<ArgumentException>(() => Factory.FromInstance(new Widget()));
            Assert.Throws<ArgumentException>(() => Factory.New<Widget, Widget>());
            Assert.Throws<ArgumentException>(() => Factory.FromLambda<Widget, Widget>(() => new Widget()));
        }

        [Fact]
        public void ComparesAndFillsFromOtherFactories()
        {
            var factories = new FillableFactories();
            factories.Set(Factory.New<Widget, IWidget>());
            // The copy constructor yields a registry holding the same factories.
            Assert.True(factories.HasSameFactories(new Factories(factories)));

            var instance = new Widget();
            var other = new Factories();
            other.Set(Factory.FromInstance<IWidget>(instance));
            Assert.False(factories.HasSameFactories(other));

            // Without overwrite the existing New factory stays in place, so Build still makes a
            // fresh Widget.
            factories.Fill(other, false);
            Assert.NotSame(instance, factories.Build<IWidget>());
            factories.Fill(other, true);
            Assert.Same(instance, factories.Build<IWidget>());
            Assert.True(factories.HasSameFactories(other));
        }
    }
}
