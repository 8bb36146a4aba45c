/*
 * Defines a subclass of Key1 that adds no members or behavior.
 */
using Belvedex.Input;

namespace Belvedex.src.input {
    class Key1ActiveOnly : Key1 {
        /// <summary>
        /// Only the implicit parameterless base constructor call runs here.
        /// </summary>
        public Key1ActiveOnly() {
        }
    }
}
