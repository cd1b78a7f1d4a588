/*
 * Typed single-entity OData queries let callers navigate from a work order, line item or item to
 * related entities by extending the request path rather than fetching data. Each navigation
 * property first checks that the current query is composable. It then lazily builds a child query
 * whose path is this query's path plus the property's segment, and caches it. Work orders lead to
 * a vehicle and to a collection of line items. Line items lead back to their work order and on to
 * an item. Items expose no navigation.
 */
namespace VelsaVel.MimeRixEnterpriseClient.OData
{

    /// <summary>
    /// There are no comments for VelsaVel.MimeRixEnterpriseClient.OData.WorkOrderSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("WorkOrderSingle")]
    public class WorkOrderSingle : Microsoft.OData.Client.DataServiceQuerySingle<WorkOrder>
    {
        /// <summary>
        /// Cached collection query for the LineItems segment. It stays null until the LineItems
        /// getter first runs, and the same instance is returned on every later read.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private Microsoft.OData.Client.DataServiceQuery<LineItem> _LineItems;

        /// <summary>
        /// Cached query for the Vehicle segment. It is built on the first read of Vehicle and
        /// reused afterwards.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private VehicleSingle _Vehicle;

        /// <summary>
        /// Initialize a new WorkOrderSingle object.
        /// </summary>
        public WorkOrderSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path)
        {
        }

        /// <summary>
        /// Initialize a new WorkOrderSingle object.
        /// </summary>
        public WorkOrderSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable)
        {
        }

        /// <summary>
        /// Initialize a new WorkOrderSingle object.
        /// </summary>
        public WorkOrderSingle(Microsoft.OData.Client.DataServiceQuerySingle<WorkOrder> query) : 
                base(query)
        {
        }


        /// <summary>
        /// Navigates to the single related vehicle. Reading this property only yields a query whose
        /// path adds the Vehicle segment.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
                        [Microsoft.OData.Client.OriginalNameAttribute("Vehicle")]
                public VehicleSingle Vehicle
                {
                    get
                        {
                            // A non-composable query cannot have segments appended, so the read
                            // fails with NotSupportedException before any child query is built or
                            // cached.
                            if ((this.IsComposable == false))
                            {
                                throw new System.NotSupportedException("The previous function is not composable.");
                            }
                            if ((this._Vehicle == null))
                            {
                                // GetPath appends the segment to this query's path, so a path
                                // ending in WorkOrders(5) becomes WorkOrders(5)/Vehicle. The child
                                // query uses this same Context.
                                this._Vehicle = new VehicleSingle(this.Context, this.GetPath("Vehicle"));
                            }
                            return this._Vehicle;
                        }
                }
            


        /// <summary>
        /// Unlike Vehicle, this navigation is a collection, so it yields a DataServiceQuery of
        /// LineItem rather than a single-entity wrapper.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
                        [Microsoft.OData.Client.OriginalNameAttribute("LineItems")]
                public Microsoft.OData.Client.DataServiceQuery<LineItem> LineItems
                {
                    get
                        {
                            // Same guard as Vehicle: a non-composable query throws here on every
                            // read.
                            if ((this.IsComposable == false))
                            {
                                throw new System.NotSupportedException("The previous function is not composable.");
                            }
                            if ((this._LineItems == null))
                            {
                                // CreateQuery builds a collection query on the extended path, for
                                // example WorkOrders(5)/LineItems, and that query can then be
                                // filtered further or enumerated.
                                this._LineItems = this.Context.CreateQuery<LineItem>(this.GetPath("LineItems"));
                            }
                            return this._LineItems;
                        }
                }
            
    }

    /// <summary>
    /// There are no comments for VelsaVel.MimeRixEnterpriseClient.OData.LineItemSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("LineItemSingle")]
    public class LineItemSingle : Microsoft.OData.Client.DataServiceQuerySingle<LineItem>
    {
        /// <summary>
        /// Cached query for the WorkOrder segment. It is null until the WorkOrder getter first
        /// runs.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private WorkOrderSingle _WorkOrder;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private ItemSingle _Item;

        /// <summary>
        /// Initialize a new LineItemSingle object.
        /// </summary>
        public LineItemSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path)
        {
        }

        /// <summary>
        /// Initialize a new LineItemSingle object.
        /// </summary>
        public LineItemSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable)
        {
        }

        /// <summary>
        /// Initialize a new LineItemSingle object.
        /// </summary>
        public LineItemSingle(Microsoft.OData.Client.DataServiceQuerySingle<LineItem> query) : 
                base(query)
        {
        }


        /// <summary>
        /// Navigates back to the owning work order. Because the query is created lazily, the mutual
        /// references between WorkOrderSingle and LineItemSingle never recurse at construction.
        /// Chaining WorkOrder and LineItems back and forth only makes the path longer.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
                        [Microsoft.OData.Client.OriginalNameAttribute("WorkOrder")]
                public WorkOrderSingle WorkOrder
                {
                    get
                        {
                            if ((this.IsComposable == false))
                            {
                                throw new System.NotSupportedException("The previous function is not composable.");
                            }
                            if ((this._WorkOrder == null))
                            {
                                // Each LineItemSingle caches its own WorkOrderSingle, so
                                // navigating back from two different line items gives two separate
                                // queries with different paths.
                                this._WorkOrder = new WorkOrderSingle(this.Context, this.GetPath("WorkOrder"));
                            }
                            return this._WorkOrder;
                        }
                }
            


        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "7.5.1")]
                        [Microsoft.OData.Client.OriginalNameAttribute("Item")]
                public ItemSingle Item
                {
                    get
                        {
                            if ((this.IsComposable == false))
                            {
                                throw new System.NotSupportedException("The previous function is not composable.");
                            }
                            // Same lazy pattern as WorkOrder: once created, the ItemSingle is
                            // reused, so repeated reads of Item return one instance whose path
                            // ends in Item.
                            if ((this._Item == null))
                            {
                                this._Item = new ItemSingle(this.Context, this.GetPath("Item"));
                            }
                            return this._Item;
                        }
                }
    }

    /// <summary>
    /// There are no comments for VelsaVel.MimeRixEnterpriseClient.OData.ItemSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("ItemSingle")]
    public class ItemSingle : Microsoft.OData.Client.DataServiceQuerySingle<Item>
    {
        /// <summary>
        /// Initialize a new ItemSingle object.
        /// </summary>
        public ItemSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path)
        {
        }

        /// <summary>
        /// Initialize a new ItemSingle object.
        /// </summary>
        public ItemSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable)
        {
        }

        /// <summary>
        /// Initialize a new ItemSingle object.
        /// </summary>
        public ItemSingle(Microsoft.OData.Client.DataServiceQuerySingle<Item> query) : 
                base(query)
        {
        }
    }
}
