/*
 * Declares an empty generic container view limited to Data.Base types.
 */
using DriftwoodIsland.Data;
using UnityEngine;
using PathologicalGames;

namespace DriftwoodIsland
{
    public class MessageItemView<T> : ContainerView<T> where T : Data.Base
    {
    }
}
