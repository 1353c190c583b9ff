/*
 * Parses an arithmetic text once into a tree of nested closures over a double array, then
 * evaluates that tree as often as needed. The constructor drives a recursive descent: ParseSum
 * handles + and -, ParseProduct handles * and /, and ParseUnary handles unary minus, parentheses,
 * numbers, variable names and function calls. Each level calls the next, so * binds tighter than
 * +. All the parsers share the position cursor, which only moves forward during construction;
 * Evaluate never touches it. Each variable name maps to a slot in the values array by its order in
 * the constructor's list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Evrino.MadDogs.GameParameters
{
    internal sealed class Formula
    {
        private readonly string text;
        private readonly string[] variables;
        private readonly Func<double[], double> root;
        /// <summary>
        /// Index of the next unread character; used only while the constructor parses.
        /// </summary>
        private int position;

        public Formula(string text, params string[] variables)
        {
            this.text = text ?? throw new ArgumentNullException("text");
            this.variables = variables;
            this.root = this.ParseSum();
            this.SkipSpaces();
            // Anything left over after a full sum is an error. For example, "2 3" fails with
            // unexpected '3' at position 2.
            if (this.position != this.text.Length)
            {
                throw this.Error("unexpected '" + this.text[this.position] + "'");
            }
        }

        public double Evaluate(params double[] values)
        {
            // The values must match the variable names one to one and in order. For example, new
            // Formula("a - b", "a", "b").Evaluate(5, 2) gives 3.
            if (values.Length != this.variables.Length)
            {
                throw new ArgumentException("Formula '" + this.text + "' takes " + this.variables.Length + " values.");
            }

            return this.root(values);
        }

        private Func<double[], double> ParseSum()
        {
            var left = this.ParseProduct();
            while (true)
            {
                // This copy is needed because a lambda captures variables, not values. If the
                // closure captured left itself, it would call itself once left is reassigned. A
                // fresh copy is made on each pass, so "1 - 2 - 3" nests as (1 - 2) - 3 = -4.
                var right = left;
                if (this.Accept('+'))
                {
                    var term = this.ParseProduct();
                    left = v => right(v) + term(v);
                }
                else if (this.Accept('-'))
                {
                    var term = this.ParseProduct();
                    left = v => right(v) - term(v);
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<double[], double> ParseProduct()
        {
            var left = this.ParseUnary();
            while (true)
            {
                var right = left;
                if (this.Accept('*'))
                {
                    var factor = this.ParseUnary();
                    left = v => right(v) * factor(v);
                }
                else if (this.Accept('/'))
                {
                    var factor = this.ParseUnary();
                    // Division by zero gives infinity or NaN, as double arithmetic does, rather
                    // than an exception.
                    left = v => right(v) / factor(v);
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<double[], double> ParseUnary()
        {
            if (this.Accept('-'))
            {
                // The recursion allows repeated signs; for example, "--2" evaluates to 2.
                var operand = this.ParseUnary();
                return v => -operand(v);
            }

            if (this.Accept('('))
            {
                var inner = this.ParseSum();
                this.Expect(')');
                return inner;
            }

            this.SkipSpaces();
            var start = this.position;
            // A leading digit or dot starts a number, so names cannot start with a digit. A run
            // such as "1.2.3" is taken whole, and double.Parse rejects it with FormatException.
            if (start < this.text.Length && (char.IsDigit(this.text[start]) || this.text[start] == '.'))
            {
                while (this.position < this.text.Length && (char.IsDigit(this.text[this.position]) || this.text[this.position] == '.'))
                {
                    this.position++;
                }

                var number = double.Parse(this.text.Substring(start, this.position - start), CultureInfo.InvariantCulture);
                return v => number;
            }

            while (this.position < this.text.Length && (char.IsLetterOrDigit(this.text[this.position]) || this.text[this.position] == '_'))
            {
                this.position++;
            }

            // If nothing was consumed, the current character cannot start an operand, as in "2 +
            // )" or an empty text.
            if (start == this.position)
            {
                throw this.Error("a number, a name or '(' expected");
            }

            var name = this.text.Substring(start, this.position - start);
            // A name followed by '(' is a function call, and spaces may come between them.
            // Otherwise the name must be a declared variable.
            return this.Accept('(') ? this.ParseCall(name) : this.Variable(name);
        }

        private Func<double[], double> Variable(string name)
        {
            // The name is resolved while parsing, so an unknown name fails the constructor rather
            // than Evaluate.
            var index = Array.IndexOf(this.variables, name);
            if (index < 0)
            {
                throw this.Error("unknown name '" + name + "', expected one of: " + string.Join(", ", this.variables));
            }

            return v => v[index];
        }

        private Func<double[], double> ParseCall(string name)
        {
            // At least one argument is required; "min()" fails because ParseSum cannot start at
            // ')'.
            var arguments = new List<Func<double[], double>> { this.ParseSum() };
            while (this.Accept(','))
            {
                arguments.Add(this.ParseSum());
            }

            this.Expect(')');
            var first = arguments[0];
            // Functions are keyed by name and argument count. So "min(HitPoints, 10)" selects
            // "min/2", while "min(1)" is rejected.
            switch (name + "/" + arguments.Count)
            {
                case "min/2":
                    return v => Math.Min(first(v), arguments[1](v));
                case "max/2":
                    return v => Math.Max(first(v), arguments[1](v));
                case "abs/1":
                    return v => Math.Abs(first(v));
                case "round/1":
                    // Halves round away from zero: 2.5 gives 3 and -2.5 gives -3.
                    return v => Math.Round(first(v), MidpointRounding.AwayFromZero);
                case "floor/1":
                    return v => Math.Floor(first(v));
                case "ceil/1":
                    return v => Math.Ceiling(first(v));
                default:
                    throw this.Error("unknown function " + name + " with " + arguments.Count + " arguments");
            }
        }

        private bool Accept(char symbol)
        {
            // Every token check skips leading whitespace first, so spaces are allowed between any
            // two tokens.
            this.SkipSpaces();
            if (this.position < this.text.Length && this.text[this.position] == symbol)
            {
                this.position++;
                return true;
            }

            return false;
        }

        private void Expect(char symbol)
        {
            if (!this.Accept(symbol))
            {
                throw this.Error("'" + symbol + "' expected");
            }
        }

        private void SkipSpaces()
        {
            while (this.position < this.text.Length && char.IsWhiteSpace(this.text[this.position]))
            {
                this.position++;
            }
        }

        private FormatException Error(string problem)
        {
            return new FormatException("Formula '" + this.text + "' at " + this.position + ": " + problem + ".");
        }
    }
}
