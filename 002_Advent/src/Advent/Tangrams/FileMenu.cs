/*
 * Dispatches a file-menu choice by its index: 1 calls Help, 2 calls Exit, and 0 or any other value
 * does nothing.
 */
using UnityEngine;

namespace Advent.Tangrams {
    public class FileMenu : MonoBehaviour
    {
        public TangramEditorDataManager editorDataManager;

        public TopPanel topPanel;

        public void FileMenuOptions(int index) {
            switch (index) {
                case 0:
                    break;
                case 1:
                    Help();
                    break;
                case 2:
                    Exit();
                    break;
            }
        }

        private void Help() {
            
        }

        private void Exit() {
            
        }
    }
}
