using System;
using System.Collections.Generic;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Defines an union between 1 type.
    /// </summary>
    public abstract class Union<T1>
    {
        /// <summary>
        /// Calls a function on the underlying object.
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null);

        /// <summary>
        /// Executes the action on the underlying object.
        /// </summary>
        public abstract void Do(Action<T1> f1 = null);

        /// <summary>
        /// Compares the union instance against another one.
        /// </summary>
        public abstract override bool Equals(object other);

        /// <summary>
        /// Computes the hash code of the underlying object.
        /// </summary>
        public abstract override int GetHashCode();

        /// <summary>
        /// Creates a union of case T1.
        /// </summary>
        public static Case1 Create(T1 t1)
        {
            return new Case1(t1);
        }

        /// <summary>
        /// Converts a T1 into a union case
        /// </summary>
        public static implicit operator Union<T1>(T1 t1)
        {
            return new Case1(t1);
        }

        /// <summary>
        /// == operator to compares two unions.
        /// </summary>
        public static bool operator ==(Union<T1> u1, Union<T1> u2)
        {
            // Two nulls compare equal. A null on the left only equals a null, while a null on the
            // right is passed to Equals, which returns false.
            return ReferenceEquals(u1, u2) || (!ReferenceEquals(u1, null) && u1.Equals(u2));
        }

        /// <summary>
        /// != operator to compares two unions.
        /// </summary>
        public static bool operator !=(Union<T1> u1, Union<T1> u2)
        {
            return !(u1 == u2);
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case1 : Union<T1>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T1 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case1(T1 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null)
            {
                // A case with no handler for its type returns default(T), so a missing handler is
                // silent rather than an error.
                return f1 != null ? f1(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null)
            {
                f1?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case1 other)
            {
                // Equality needs the same case type and equal items. A different case, even one
                // holding an equal value, is never equal.
                return !ReferenceEquals(other, null) && EqualityComparer<T1>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case1);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T1>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T1).Name + " { " + Item + " } ";
            }

            #endregion
        }
    }

    /// <summary>
    /// Defines an union between 2 types.
    /// </summary>
    public abstract class Union<T1, T2>
    {
        /// <summary>
        /// Calls a function on the underlying object.
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null);

        /// <summary>
        /// Executes the action on the underlying object.
        /// </summary>
        public abstract void Do(Action<T1> f1 = null, Action<T2> f2 = null);

        /// <summary>
        /// Compares the union instance against another one.
        /// </summary>
        public abstract override bool Equals(object other);

        /// <summary>
        /// Computes the hash code of the underlying object.
        /// </summary>
        public abstract override int GetHashCode();

        /// <summary>
        /// Creates a union of case T1.
        /// </summary>
        public static Case1 Create(T1 t1)
        {
            return new Case1(t1);
        }

        /// <summary>
        /// Creates a union of case T2.
        /// </summary>
        public static Case2 Create(T2 t2)
        {
            return new Case2(t2);
        }

        /// <summary>
        /// Converts a T1 into a union case
        /// </summary>
        public static implicit operator Union<T1, T2>(T1 t1)
        {
            // If T1 and T2 are the same type, the two conversions are ambiguous at the call site.
            return new Case1(t1);
        }

        /// <summary>
        /// Converts a T2 into a union case
        /// </summary>
        public static implicit operator Union<T1, T2>(T2 t2)
        {
            return new Case2(t2);
        }

        /// <summary>
        /// == operator to compares two unions.
        /// </summary>
        public static bool operator ==(Union<T1, T2> u1, Union<T1, T2> u2)
        {
            return ReferenceEquals(u1, u2) || (!ReferenceEquals(u1, null) && u1.Equals(u2));
        }

        /// <summary>
        /// != operator to compares two unions.
        /// </summary>
        public static bool operator !=(Union<T1, T2> u1, Union<T1, T2> u2)
        {
            return !(u1 == u2);
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case1 : Union<T1, T2>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T1 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case1(T1 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null)
            {
                // Only f1 is used. Passing only f2 to a Case1 yields default(T).
                return f1 != null ? f1(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null)
            {
                f1?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case1 other)
            {
                // Case1 and Case2 holding equal values are not equal, because the type check fails
                // first.
                return !ReferenceEquals(other, null) && EqualityComparer<T1>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case1);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T1>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T1).Name + " { " + Item + " } ";
            }

            #endregion
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case2 : Union<T1, T2>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T2 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case2(T2 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null)
            {
                // Only f2 is used. A missing f2 yields default(T).
                return f2 != null ? f2(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null)
            {
                f2?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case2 other)
            {
                // Only another Case2 can be equal.
                return !ReferenceEquals(other, null) && EqualityComparer<T2>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case2);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T2>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T2).Name + " { " + Item + " } ";
            }

            #endregion
        }
    }

    /// <summary>
    /// Defines an union between 3 types.
    /// </summary>
    public abstract class Union<T1, T2, T3>
    {
        /// <summary>
        /// Calls a function on the underlying object.
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null);

        /// <summary>
        /// Executes the action on the underlying object.
        /// </summary>
        public abstract void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null);

        /// <summary>
        /// Compares the union instance against another one.
        /// </summary>
        public abstract override bool Equals(object other);

        /// <summary>
        /// Computes the hash code of the underlying object.
        /// </summary>
        public abstract override int GetHashCode();

        /// <summary>
        /// Creates a union of case T1.
        /// </summary>
        public static Case1 Create(T1 t1)
        {
            return new Case1(t1);
        }

        /// <summary>
        /// Creates a union of case T2.
        /// </summary>
        public static Case2 Create(T2 t2)
        {
            return new Case2(t2);
        }

        /// <summary>
        /// Creates a union of case T3.
        /// </summary>
        public static Case3 Create(T3 t3)
        {
            return new Case3(t3);
        }

        /// <summary>
        /// Converts a T1 into a union case
        /// </summary>
        public static implicit operator Union<T1, T2, T3>(T1 t1)
        {
            // The conversions need distinct type arguments to avoid ambiguity.
            return new Case1(t1);
        }

        /// <summary>
        /// Converts a T2 into a union case
        /// </summary>
        public static implicit operator Union<T1, T2, T3>(T2 t2)
        {
            return new Case2(t2);
        }

        /// <summary>
        /// Converts a T3 into a union case
        /// </summary>
        public static implicit operator Union<T1, T2, T3>(T3 t3)
        {
            return new Case3(t3);
        }

        /// <summary>
        /// == operator to compares two unions.
        /// </summary>
        public static bool operator ==(Union<T1, T2, T3> u1, Union<T1, T2, T3> u2)
        {
            return ReferenceEquals(u1, u2) || (!ReferenceEquals(u1, null) && u1.Equals(u2));
        }

        /// <summary>
        /// != operator to compares two unions.
        /// </summary>
        public static bool operator !=(Union<T1, T2, T3> u1, Union<T1, T2, T3> u2)
        {
            return !(u1 == u2);
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case1 : Union<T1, T2, T3>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T1 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case1(T1 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null)
            {
                // Only f1 is used. A missing handler yields default(T).
                return f1 != null ? f1(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null)
            {
                f1?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case1 other)
            {
                // Equal only to another Case1 with an equal item.
                return !ReferenceEquals(other, null) && EqualityComparer<T1>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case1);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T1>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T1).Name + " { " + Item + " } ";
            }

            #endregion
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case2 : Union<T1, T2, T3>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T2 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case2(T2 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null)
            {
                // Only f2 is used. A missing handler yields default(T).
                return f2 != null ? f2(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null)
            {
                f2?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case2 other)
            {
                // Equal only to another Case2 with an equal item.
                return !ReferenceEquals(other, null) && EqualityComparer<T2>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case2);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T2>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T2).Name + " { " + Item + " } ";
            }

            #endregion
        }

        /// <summary>
        /// The sealed union case.
        /// </summary>
        public sealed class Case3 : Union<T1, T2, T3>
        {
            /// <summary>
            /// The underlying object.
            /// </summary>
            public readonly T3 Item;

            /// <summary>
            /// Initializes the case.
            /// </summary>
            public Case3(T3 item)
            {
                Item = item;
            }

            #region Union

            /// <summary>
            /// Calls a function on the underlying object.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null)
            {
                // Only f3 is used. A missing handler yields default(T).
                return f3 != null ? f3(Item) : default;
            }

            /// <summary>
            /// Executes the action on the underlying object.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null)
            {
                f3?.Invoke(Item);
            }

            #endregion

            #region Object

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public bool Equals(Case3 other)
            {
                // Equal only to another Case3 with an equal item.
                return !ReferenceEquals(other, null) && EqualityComparer<T3>.Default.Equals(Item, other.Item);
            }

            /// <summary>
            /// A case equals another case is the underlying objects equal.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Case3);
            }

            /// <summary>
            /// Computes Item's hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return EqualityComparer<T3>.Default.GetHashCode(Item);
            }

            /// <summary>
            /// Returns inner object to string in unions.
            /// </summary>
            public override string ToString()
            {
                return typeof(T3).Name + " { " + Item + " } ";
            }

            #endregion
        }
    }
}
