using System;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// The running application as the framework sees it; reached through SingletonBehaviour.
    /// </summary>
    public class Application : MonoBehaviour
    {
        /// <summary>
        /// Compares this build's version with the given dotted version, part by part as numbers:
        /// below zero when this build is older, zero when equal, above zero when newer.
        /// </summary>
        public int CompareApplicationVersion(string version)
        {
            return CompareVersions(UnityEngine.Application.version, version);
        }

        private static int CompareVersions(string left, string right)
        {
            string[] leftParts = Split(left);
            string[] rightParts = Split(right);
            int count = Math.Max(leftParts.Length, rightParts.Length);
            for (int i = 0; i < count; i++)
            {
                long leftNumber = i < leftParts.Length ? ParsePart(leftParts[i]) : 0;
                long rightNumber = i < rightParts.Length ? ParsePart(rightParts[i]) : 0;
                if (leftNumber != rightNumber)
                {
                    return leftNumber < rightNumber ? -1 : 1;
                }
            }
            return 0;
        }

        private static string[] Split(string version)
        {
            return string.IsNullOrEmpty(version) ? new string[0] : version.Trim().Split('.');
        }

        private static long ParsePart(string part)
        {
            // Leading digits only, so "3b" or "4 (beta)" count as 3 and 4.
            long number = 0;
            for (int i = 0; i < part.Length && char.IsDigit(part[i]); i++)
            {
                number = number * 10 + (part[i] - '0');
            }
            return number;
        }
    }
}
