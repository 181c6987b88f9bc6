/*
 * Produces query results by raising a handler registered through Execute and copying what it
 * returns into a typed list, checking the type of each item.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Security.Permissions;

namespace CommunityServer.Controls
{
    public class CustomQueryImplementation : QueryImplementationBase
    {
		private static readonly object EventCustom = new object();

        public event CustomQueryImplementationHandler Execute
        {
            add
            {
                this.Events.AddHandler(EventCustom, value);
            }

            remove
            {
                this.Events.RemoveHandler(EventCustom, value);
            }
        }

		public override List<T> GetQueryResults<T>(object query, out int totalResults)
        {
			// Handlers are stored in the control's Events list under a static key, so only a
			// delegate attached through Execute is found here.
			CustomQueryImplementationHandler handler = (CustomQueryImplementationHandler)Events[EventCustom];

            // With no handler attached there is nothing to run, so the result is an empty list and
            // the total is zero.
            if (handler == null)
            {
                totalResults = 0;
                return new List<T>();
            }
            
            System.Collections.IEnumerable results;
            if((results = handler(query, out totalResults)) != null)
            {
				List<T> allResults = new List<T>();

                foreach (object result in results)
                {
                    // A single item of the wrong type fails the whole call; it is not skipped.
                    if (!(result is T))
                        throw new InvalidCastException("The custom query results are not of the expected type.");

					allResults.Add((T)result);
                }

				return allResults;
            }

			// A null result from the handler gives an empty list, while totalResults keeps
			// whatever value the handler set.
			return new List<T>();
        }
    }
}
