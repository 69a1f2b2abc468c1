/*
 * Provides closed tagged unions of four, five or six alternatives. Each arity is an abstract base
 * with one nested sealed case class per type parameter, and each case holds a single readonly
 * Item. Values enter through the static Create overloads or the implicit conversions, and both
 * pick the case whose type parameter matches the argument's static type. Callers read a value back
 * by passing one delegate per case to Eval or Do, and the case object runs only the delegate at
 * its own position. Equality is by case class and Item: == checks references first, then defers to
 * the left operand's Equals, which rejects every other case class.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Common
{
    /// <summary>
    /// Extremly stupid union type for C#.
    /// </summary>
    public abstract class Union<T1, T2, T3, T4>
    {
        /// <summary>
        /// Holds a value of the first type. The other cases mirror it and differ only in which
        /// parameter position they read and which type they compare.
        /// </summary>
        public sealed class Case1 : Union<T1, T2, T3, T4>
        {
            /// <summary>
            /// Set once in the constructor, and null is accepted here. Equals and GetHashCode go
            /// through EqualityComparer, so they still work when the Item is null.
            /// </summary>
            public readonly T1 Item;
            public Case1(T1 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Only f1 is consulted, and when the caller omits it the result is default(T) rather
            /// than an error. For example, with T1 as int and T2 as string, Create(3).Eval(f2: s
            /// =&gt; s.Length) returns 0, because the int case ignores f2 and finds f1 null.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null)
                => f1 != null ? f1(this.Item) : default(T);

            /// <summary>
            /// Runs f1 when it is given and otherwise does nothing, so a call that names only
            /// handlers for other cases completes silently.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null)
            {
                if (f1 != null) f1(this.Item);
            }

            /// <summary>
            /// The cast to object tests for null by reference instead of going through the union's
            /// == operator, which itself calls back into Equals. Items are compared with
            /// EqualityComparer&lt;T1&gt;.Default, so two null Items count as equal.
            /// </summary>
            public bool Equals(Case1 other)
                => (object)other != null && EqualityComparer<T1>.Default.Equals(this.Item, other.Item);

            /// <summary>
            /// The as cast yields null for null and for any other case class. A Case1 and a Case2
            /// therefore compare unequal even when their Items are equal values.
            /// </summary>
            public override bool Equals(object other)
                => this.Equals(other as Case1);

            /// <summary>
            /// Hashes through EqualityComparer, as Equals compares, so a null Item hashes as 0.
            /// </summary>
            public override int GetHashCode()
                => EqualityComparer<T1>.Default.GetHashCode(this.Item);

            /// <summary>
            /// A null Item throws here, since ToString is called on it directly.
            /// </summary>
            public override string ToString()
                => typeof(T1).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Second-position case, whose Eval and Do consult only the f2 handler.
        /// </summary>
        public sealed class Case2 : Union<T1, T2, T3, T4>
        {
            public readonly T2 Item;
            public Case2(T2 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f2(Item), or default(T) when f2 is omitted, whatever handlers for the other
            /// positions were passed.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null)
                => f2 != null ? f2(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null)
            {
                if (f2 != null) f2(this.Item);
            }

            /// <summary>
            /// Equal only to another Case2 whose Item EqualityComparer&lt;T2&gt;.Default reports as
            /// equal.
            /// </summary>
            public bool Equals(Case2 other)
                => (object)other != null && EqualityComparer<T2>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case2);

            /// <summary>
            /// Hashes only the Item, so equal Items held by different cases get the same hash.
            /// Equals still tells them apart by case class.
            /// </summary>
            public override int GetHashCode()
                => EqualityComparer<T2>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T2).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Third-position case, following the same pattern keyed to f3 and T3.
        /// </summary>
        public sealed class Case3 : Union<T1, T2, T3, T4>
        {
            public readonly T3 Item;
            public Case3(T3 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Yields f3(Item), or default(T) if f3 is null.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null)
                => f3 != null ? f3(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null)
            {
                if (f3 != null) f3(this.Item);
            }

            /// <summary>
            /// Another Case3 with an equal Item is the only match, and null or other cases give
            /// false.
            /// </summary>
            public bool Equals(Case3 other)
                => (object)other != null && EqualityComparer<T3>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case3);

            public override int GetHashCode()
                => EqualityComparer<T3>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T3).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Fourth and last case of this arity, which uses only f4 and T4.
        /// </summary>
        public sealed class Case4 : Union<T1, T2, T3, T4>
        {
            public readonly T4 Item;
            public Case4(T4 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f4(Item) when f4 is supplied, and default(T) otherwise.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null)
                => f4 != null ? f4(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null)
            {
                if (f4 != null) f4(this.Item);
            }

            /// <summary>
            /// Same-case, equal-Item comparison through EqualityComparer&lt;T4&gt;.Default.
            /// </summary>
            public bool Equals(Case4 other)
                => (object)other != null && EqualityComparer<T4>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case4);

            public override int GetHashCode()
                => EqualityComparer<T4>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T4).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Each case overrides this to call the delegate at its own position, so the caller gets a
        /// typed result without type tests or casts. Naming arguments, as in Eval(f1: ..., f4:
        /// ...), lets the rest default to null, and a missing handler for the actual case yields
        /// default(T).
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null);
        /// <summary>
        /// Side-effect counterpart of Eval, where a case whose action is null does nothing.
        /// </summary>
        public abstract void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null);

        /// <summary>
        /// Declared abstract override so that every case class has to supply its own Equals and
        /// GetHashCode instead of inheriting reference equality from object.
        /// </summary>
        public abstract override bool Equals(object other);
        public abstract override int GetHashCode();

        /// <summary>
        /// Returns the concrete case type, so callers can read Item without a cast, and assigning
        /// the result to a Union variable widens it. Overload resolution goes by the argument's
        /// static type, so a call resolves only when that type matches exactly one type argument.
        /// </summary>
        public static Case1 Create(T1 t1)
            => new Case1(t1);
        public static Case2 Create(T2 t2)
            => new Case2(t2);
        public static Case3 Create(T3 t3)
            => new Case3(t3);
        public static Case4 Create(T4 t4)
            => new Case4(t4);

        /// <summary>
        /// Lets a plain value be assigned where a union is expected. Every conversion allocates a
        /// new case object, yet == still treats two conversions of equal values as equal. The case
        /// is chosen by the expression's static type, as with Create.
        /// </summary>
        public static implicit operator Union<T1, T2, T3, T4>(T1 t1)
            => new Case1(t1);
        public static implicit operator Union<T1, T2, T3, T4>(T2 t2)
            => new Case2(t2);
        public static implicit operator Union<T1, T2, T3, T4>(T3 t3)
            => new Case3(t3);
        public static implicit operator Union<T1, T2, T3, T4>(T4 t4)
            => new Case4(t4);

        /// <summary>
        /// The reference check covers two nulls and the same instance. Otherwise a non-null left
        /// side decides through its Equals, and a null left side with a non-null right side gives
        /// false. For example, with T1 as int, Create(5) == Create(5) is true, while Create(5) ==
        /// null is false because Case1.Equals receives null after the as cast.
        /// </summary>
        public static bool operator ==(Union<T1, T2, T3, T4> u1, Union<T1, T2, T3, T4> u2)
            => ((object)u1 == (object)u2) || ((object)u1 != null && u1.Equals(u2));
        /// <summary>
        /// Plain negation of ==, so the same null and case rules apply.
        /// </summary>
        public static bool operator !=(Union<T1, T2, T3, T4> u1, Union<T1, T2, T3, T4> u2)
            => !(u1 == u2);
    }

    /// <summary>
    /// Extremly stupid union type for C#.
    /// </summary>
    public abstract class Union<T1, T2, T3, T4, T5>
    {
        /// <summary>
        /// Same scheme as the four-type union, with one more case and an f5 parameter on every Eval
        /// and Do signature.
        /// </summary>
        public sealed class Case1 : Union<T1, T2, T3, T4, T5>
        {
            public readonly T1 Item;
            public Case1(T1 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Consults only f1 and returns default(T) when it is missing. The f2 to f5 parameters
            /// exist so the signature matches the abstract base.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null)
                => f1 != null ? f1(this.Item) : default(T);

            /// <summary>
            /// Calls f1 if present and leaves every other action untouched.
            /// </summary>
            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null)
            {
                if (f1 != null) f1(this.Item);
            }

            /// <summary>
            /// Tests for null by reference through the object cast, then compares Items with
            /// EqualityComparer&lt;T1&gt;.Default.
            /// </summary>
            public bool Equals(Case1 other)
                => (object)other != null && EqualityComparer<T1>.Default.Equals(this.Item, other.Item);

            /// <summary>
            /// Null and other case classes become null under as and compare unequal.
            /// </summary>
            public override bool Equals(object other)
                => this.Equals(other as Case1);

            /// <summary>
            /// A null Item hashes as 0, although ToString below throws for it.
            /// </summary>
            public override int GetHashCode()
                => EqualityComparer<T1>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T1).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case2 : Union<T1, T2, T3, T4, T5>
        {
            public readonly T2 Item;
            public Case2(T2 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f2(Item), or default(T) when no f2 is given.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null)
                => f2 != null ? f2(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null)
            {
                if (f2 != null) f2(this.Item);
            }

            /// <summary>
            /// Only a Case2 with an equal Item matches.
            /// </summary>
            public bool Equals(Case2 other)
                => (object)other != null && EqualityComparer<T2>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case2);

            public override int GetHashCode()
                => EqualityComparer<T2>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T2).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case3 : Union<T1, T2, T3, T4, T5>
        {
            public readonly T3 Item;
            public Case3(T3 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f3(Item), or default(T) if f3 is omitted.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null)
                => f3 != null ? f3(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null)
            {
                if (f3 != null) f3(this.Item);
            }

            public bool Equals(Case3 other)
                => (object)other != null && EqualityComparer<T3>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case3);

            public override int GetHashCode()
                => EqualityComparer<T3>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T3).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case4 : Union<T1, T2, T3, T4, T5>
        {
            public readonly T4 Item;
            public Case4(T4 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f4(Item), or default(T) if f4 is omitted.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null)
                => f4 != null ? f4(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null)
            {
                if (f4 != null) f4(this.Item);
            }

            public bool Equals(Case4 other)
                => (object)other != null && EqualityComparer<T4>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case4);

            public override int GetHashCode()
                => EqualityComparer<T4>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T4).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Fifth case, present only at this arity and above, whose Eval and Do read only f5.
        /// </summary>
        public sealed class Case5 : Union<T1, T2, T3, T4, T5>
        {
            public readonly T5 Item;
            public Case5(T5 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f5(Item), or default(T) when f5 is left null.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null)
                => f5 != null ? f5(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null)
            {
                if (f5 != null) f5(this.Item);
            }

            /// <summary>
            /// Same-case comparison using EqualityComparer&lt;T5&gt;.Default on the Items.
            /// </summary>
            public bool Equals(Case5 other)
                => (object)other != null && EqualityComparer<T5>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case5);

            public override int GetHashCode()
                => EqualityComparer<T5>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T5).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Every case class overrides this. Adding a parameter here means updating Do and the
        /// override in each of the five cases to match.
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null);
        public abstract void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null);

        public abstract override bool Equals(object other);
        public abstract override int GetHashCode();

        /// <summary>
        /// Each overload returns its concrete case type, and the argument's static type picks which
        /// one runs.
        /// </summary>
        public static Case1 Create(T1 t1)
            => new Case1(t1);
        public static Case2 Create(T2 t2)
            => new Case2(t2);
        public static Case3 Create(T3 t3)
            => new Case3(t3);
        public static Case4 Create(T4 t4)
            => new Case4(t4);
        public static Case5 Create(T5 t5)
            => new Case5(t5);

        /// <summary>
        /// Each conversion wraps the value in a newly allocated case object.
        /// </summary>
        public static implicit operator Union<T1, T2, T3, T4, T5>(T1 t1)
            => new Case1(t1);
        public static implicit operator Union<T1, T2, T3, T4, T5>(T2 t2)
            => new Case2(t2);
        public static implicit operator Union<T1, T2, T3, T4, T5>(T3 t3)
            => new Case3(t3);
        public static implicit operator Union<T1, T2, T3, T4, T5>(T4 t4)
            => new Case4(t4);
        public static implicit operator Union<T1, T2, T3, T4, T5>(T5 t5)
            => new Case5(t5);

        /// <summary>
        /// Same rule as the four-type union: reference identity first, then the left operand's
        /// Equals, which returns false for null or a different case.
        /// </summary>
        public static bool operator ==(Union<T1, T2, T3, T4, T5> u1, Union<T1, T2, T3, T4, T5> u2)
            => ((object)u1 == (object)u2) || ((object)u1 != null && u1.Equals(u2));
        public static bool operator !=(Union<T1, T2, T3, T4, T5> u1, Union<T1, T2, T3, T4, T5> u2)
            => !(u1 == u2);
    }

    /// <summary>
    /// Extremly stupid union type for C#.
    /// </summary>
    public abstract class Union<T1, T2, T3, T4, T5, T6>
    {
        /// <summary>
        /// Six-type variant, identical in shape to the smaller unions and extended with f6 and T6
        /// on every signature.
        /// </summary>
        public sealed class Case1 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T1 Item;
            public Case1(T1 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Only f1 is used, and default(T) is returned when it is absent.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f1 != null ? f1(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f1 != null) f1(this.Item);
            }

            /// <summary>
            /// Tests for null by reference, then compares Items with
            /// EqualityComparer&lt;T1&gt;.Default.
            /// </summary>
            public bool Equals(Case1 other)
                => (object)other != null && EqualityComparer<T1>.Default.Equals(this.Item, other.Item);

            /// <summary>
            /// Any non-Case1 argument, including null, compares unequal.
            /// </summary>
            public override bool Equals(object other)
                => this.Equals(other as Case1);

            /// <summary>
            /// A null Item hashes as 0, although ToString below throws for it.
            /// </summary>
            public override int GetHashCode()
                => EqualityComparer<T1>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T1).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case2 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T2 Item;
            public Case2(T2 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f2(Item), or default(T) without f2.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f2 != null ? f2(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f2 != null) f2(this.Item);
            }

            public bool Equals(Case2 other)
                => (object)other != null && EqualityComparer<T2>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case2);

            public override int GetHashCode()
                => EqualityComparer<T2>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T2).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case3 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T3 Item;
            public Case3(T3 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f3(Item), or default(T) without f3.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f3 != null ? f3(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f3 != null) f3(this.Item);
            }

            public bool Equals(Case3 other)
                => (object)other != null && EqualityComparer<T3>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case3);

            public override int GetHashCode()
                => EqualityComparer<T3>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T3).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case4 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T4 Item;
            public Case4(T4 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f4(Item), or default(T) without f4.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f4 != null ? f4(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f4 != null) f4(this.Item);
            }

            public bool Equals(Case4 other)
                => (object)other != null && EqualityComparer<T4>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case4);

            public override int GetHashCode()
                => EqualityComparer<T4>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T4).Name + " { " + this.Item.ToString() + " } ";
        }

        public sealed class Case5 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T5 Item;
            public Case5(T5 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f5(Item), or default(T) without f5.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f5 != null ? f5(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f5 != null) f5(this.Item);
            }

            public bool Equals(Case5 other)
                => (object)other != null && EqualityComparer<T5>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case5);

            public override int GetHashCode()
                => EqualityComparer<T5>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T5).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Sixth case, the last position at this arity, which uses only f6 and Action&lt;T6&gt;.
        /// </summary>
        public sealed class Case6 : Union<T1, T2, T3, T4, T5, T6>
        {
            public readonly T6 Item;
            public Case6(T6 item)
            {
                this.Item = item;
            }

            /// <summary>
            /// Returns f6(Item) when f6 is given, and default(T) otherwise, so a caller that leaves
            /// out f6 gets, for instance, null for a reference result type.
            /// </summary>
            public override T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null)
                => f6 != null ? f6(this.Item) : default(T);

            public override void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null)
            {
                if (f6 != null) f6(this.Item);
            }

            /// <summary>
            /// Equal only to another Case6 whose Item EqualityComparer&lt;T6&gt;.Default reports as
            /// equal.
            /// </summary>
            public bool Equals(Case6 other)
                => (object)other != null && EqualityComparer<T6>.Default.Equals(this.Item, other.Item);

            public override bool Equals(object other)
                => this.Equals(other as Case6);

            /// <summary>
            /// Hash depends only on the Item, so it matches the hash of other cases holding an
            /// equal value.
            /// </summary>
            public override int GetHashCode()
                => EqualityComparer<T6>.Default.GetHashCode(this.Item);

            public override string ToString()
                => typeof(T6).Name + " { " + this.Item.ToString() + " } ";
        }

        /// <summary>
        /// Each of the six cases overrides this to call its own positional delegate. Callers
        /// usually name arguments so that unused handlers stay null.
        /// </summary>
        public abstract T Eval<T>(Func<T1, T> f1 = null, Func<T2, T> f2 = null, Func<T3, T> f3 = null, Func<T4, T> f4 = null, Func<T5, T> f5 = null, Func<T6, T> f6 = null);
        public abstract void Do(Action<T1> f1 = null, Action<T2> f2 = null, Action<T3> f3 = null, Action<T4> f4 = null, Action<T5> f5 = null, Action<T6> f6 = null);

        public abstract override bool Equals(object other);
        public abstract override int GetHashCode();

        /// <summary>
        /// Overloads resolve by the argument's static type and return the concrete case.
        /// </summary>
        public static Case1 Create(T1 t1)
            => new Case1(t1);
        public static Case2 Create(T2 t2)
            => new Case2(t2);
        public static Case3 Create(T3 t3)
            => new Case3(t3);
        public static Case4 Create(T4 t4)
            => new Case4(t4);
        public static Case5 Create(T5 t5)
            => new Case5(t5);
        public static Case6 Create(T6 t6)
            => new Case6(t6);

        /// <summary>
        /// Each conversion allocates a new case, chosen by the value's static type.
        /// </summary>
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T1 t1)
            => new Case1(t1);
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T2 t2)
            => new Case2(t2);
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T3 t3)
            => new Case3(t3);
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T4 t4)
            => new Case4(t4);
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T5 t5)
            => new Case5(t5);
        public static implicit operator Union<T1, T2, T3, T4, T5, T6>(T6 t6)
            => new Case6(t6);

        /// <summary>
        /// Reference identity first, covering two nulls. Otherwise the non-null left side compares
        /// by case class and Item through Equals.
        /// </summary>
        public static bool operator ==(Union<T1, T2, T3, T4, T5, T6> u1, Union<T1, T2, T3, T4, T5, T6> u2)
            => ((object)u1 == (object)u2) || ((object)u1 != null && u1.Equals(u2));
        public static bool operator !=(Union<T1, T2, T3, T4, T5, T6> u1, Union<T1, T2, T3, T4, T5, T6> u2)
            => !(u1 == u2);
    }
}
