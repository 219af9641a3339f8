/*
 * Game rules kept apart from scene objects: generates secret codes and scores guesses. It uses the
 * length and option count given to Initialize, which must be called first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerLogic
    {
        private int codeLength;
        private int maxOptions;

        public CodebreakerLogic() { }

        public void Initialize(int length, int options)
        {
            codeLength = length;
            maxOptions = options;
        }

        public int[] GenerateSecretCode(bool allowDuplicates = true)
        {
            int[] code = new int[codeLength];

            if (allowDuplicates)
            {
                for (int i = 0; i < codeLength; i++)
                {
                    // Random.Range with ints excludes the upper bound, so values run from 0 to
                    // maxOptions - 1.
                    code[i] = UnityEngine.Random.Range(0, maxOptions);
                }
            }
            else
            {
                // Takes the first codeLength of the shuffled option indices, so every piece
                // differs. This needs maxOptions of at least codeLength.
                List<int> options = new List<int>();
                for (int i = 0; i < maxOptions; i++)
                {
                    options.Add(i);
                }
                options = HelperList.ShuffleList(options);

                for (int i = 0; i < codeLength; i++)
                {
                    code[i] = options[i];
                }
            }
            
            return code;
        }

        public (int exact, int misplaced) CheckGuess(int[] guess, int[] secretCode)
        {
            // Works on copies, so the callers' arrays stay unchanged. Matched entries become -1 so
            // none counts twice. Example: secret 1,2,2,3 and guess 2,2,1,1 give one exact match at
            // index 1. The guess's leading 2 then matches the secret's other 2, its first 1
            // matches the secret's 1, and its second 1 finds nothing, so the result is (1, 2).
            int exact = 0, misplaced = 0;

            int[] secretCodeCopy = new int[secretCode.Length];
            Array.Copy(secretCode, secretCodeCopy, secretCode.Length);

            int[] guessCopy = new int[guess.Length];
            Array.Copy(guess, guessCopy, guess.Length);

            for (int i = 0; i < codeLength; i++)
            {
                if (secretCodeCopy[i] == guessCopy[i])
                {
                    exact++;
                    secretCodeCopy[i] = -1;
                    guessCopy[i] = -1;
                }
            }

            for (int i = 0; i < codeLength; i++)
            {
                // A position still -1 in the manager's guess array is skipped, so an empty
                // position scores nothing.
                if (guessCopy[i] != -1)
                {
                    for (int j = 0; j < codeLength; j++)
                    {
                        if (secretCodeCopy[j] == guessCopy[i])
                        {
                            misplaced++;
                            secretCodeCopy[j] = -1;
                            break;
                        }
                    }
                }
            }
            return (exact, misplaced);
        }
    }
}
