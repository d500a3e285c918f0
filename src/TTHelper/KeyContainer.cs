using UnityEngine;

namespace TTHelper {
    /// <summary>
    /// Class KeyContainer.
    /// </summary>
    public class KeyContainer {

        public bool[] keysDown;

        /// <summary>
        /// Initializes a new instance of the <see cref="TTHelper.KeyContainer"/> class.
        /// </summary>
        public KeyContainer() {
            // Indexed by the KeyCode value; a code of 1024 or more throws
            // IndexOutOfRangeException.
            keysDown = new bool[1024];
        }

        /// <summary>
        /// Sets the key down.
        /// </summary>
        /// <param name="code">Code.</param>
        public void SetKeyDown(KeyCode code) {
            // Repeated down events for a held key change nothing.
            if (keysDown[(int)code])
                return;
           keysDown[(int)code] = true;
        }

        /// <summary>
        /// Sets the key up.
        /// </summary>
        /// <param name="code">Code.</param>
        public void SetKeyUp(KeyCode code) {
            if (!keysDown[(int)code])
                return;
            keysDown[(int)code] = false;
        }

        /// <summary>
        /// Determines whether this instance is key down the specified code.
        /// </summary>
        /// <returns><c>true</c> if this instance is key down the specified code; otherwise, <c>false</c>.</returns>
        /// <param name="code">Code.</param>
        public bool IsKeyDown(KeyCode code) {
            return keysDown[(int)code];
        }
    }
}
