// <summary>Implements the MathParser.EqElement</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the equation creation and evaluation
    /// </summary>
    internal abstract class EqElement
    {
        private string _content;
        private int _level;
        private EqFunction _containingFunction;
        private int _functionArgNumber;
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public string Content
        {
            get
            {
                return _content;
            }

            protected set
            {
                this._content = value;
            }
        }

        /// <summary>
        /// Gets the Level of the element.
        /// </summary>
        /// <value>The Level of the element.</value>
        public int Level
        {
            get
            {
                return _level;
            }

            protected set
            {
                _level = value;
            }
        }

        /// <summary>
        /// Gets the function that is containing this element
        /// </summary>
        /// <value>The containing function.</value>
        public EqFunction ContainingFunction
        {
            get
            {
                return _containingFunction;
            }

            protected set
            {
                _containingFunction = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether whether this <see cref="EqElement"/> is a function argument.
        /// </summary>
        /// <value>
        ///   <c>true</c> if in function; otherwise, <c>false</c>.
        /// </value>
        public bool InFunction
        {
            get
            {
                return _containingFunction != null;
            }
        }

        /// <summary>
        /// Gets the argument number if this is part of a functionParen
        /// </summary>
        /// <value>The argument number.</value>
        public int ArgumentNumber
        {
            get
            {
                return _functionArgNumber;
            }

            protected set
            {
                _functionArgNumber = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqElement"/> class.
        /// </summary>
        public EqElement()
        {
            _level = 0;
            _containingFunction = null;
            // -1 means the element is not a function argument.
            _functionArgNumber = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EqElement"/> class.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="level"></param>
        /// <param name="containingFunction"></param>
        /// <param name="functionArgNumber"></param>
        public EqElement(string content, int level, EqFunction containingFunction, int functionArgNumber)
        {
            _content = content;
            _level = level;
            _containingFunction = containingFunction;
            // ArgumentNumber has meaning only inside a function. Without a containing function it
            // is forced to -1, whatever number was passed.
            if (_containingFunction != null)
            {
                _functionArgNumber = functionArgNumber;
            }
            else
            {
                _functionArgNumber = -1;
            }
        }

        /// <summary>
        /// Determines the type of value that will be returned
        /// </summary>
        /// <returns></returns>
        public virtual ElementType GetElementType()
        {
            return ElementType.unresolved;
        }

        /// <summary>
        /// Evaluates this element and all it's dependants, and returns the result
        /// </summary>
        /// <param name="parameters">The collection of parameters to use when evaluating expressions</param>
        /// <param name="error">The error, if there was one, that occured when evaluating</param>
        /// <returns></returns>
        internal virtual EqValue Evaluate(Dictionary<string, EqValue> parameters, out string error)
        {
            error = string.Empty;
            return null;
        }

        /// <summary>
        /// Used to show the flow of control through the program
        /// </summary>
        /// <returns>A string containing a basic report on the flow of control</returns>
        public virtual string GetDebugDumpString()
        {
            return string.Format("[{0}:{1}]", this.GetType().ToString(), Content);
        }
    }
}
