using System;
using System.Net.Http;
using Microsoft.OData.Client;

namespace VelsaVel.MimeRixEnterpriseClient.OData
{
    /// <summary>
    /// The TRACS OData service: its entity sets and functions.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("Container")]
    public class Container : Microsoft.OData.Client.DataServiceContext
    {
        public Container(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        /// <summary>
        /// Sales: one row per work order with its customer and vehicle.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Sales")]
        public Microsoft.OData.Client.DataServiceQuery<SaleInfo> Sales
        {
            get
            {
                if ((this._Sales == null))
                {
                    this._Sales = base.CreateQuery<SaleInfo>("Sales");
                }
                return this._Sales;
            }
        }
        private Microsoft.OData.Client.DataServiceQuery<SaleInfo> _Sales;

        [Microsoft.OData.Client.OriginalNameAttribute("WorkOrders")]
        public Microsoft.OData.Client.DataServiceQuery<WorkOrder> WorkOrders
        {
            get
            {
                if ((this._WorkOrders == null))
                {
                    this._WorkOrders = base.CreateQuery<WorkOrder>("WorkOrders");
                }
                return this._WorkOrders;
            }
        }
        private Microsoft.OData.Client.DataServiceQuery<WorkOrder> _WorkOrders;

        /// <summary>
        /// Function: the count of sales per work-order status of one shop.
        /// </summary>
        [Microsoft.OData.Client.OriginalNameAttribute("Sales_Counts_By_Status")]
        public Microsoft.OData.Client.DataServiceQuery<WoStat> Sales_Counts_By_Status(int ShopId)
        {
            return this.CreateQuery<WoStat>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Sales_Counts_By_Status(ShopId={0})", ShopId));
        }
    }

    /// <summary>
    /// There are no comments for CustomerSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("CustomerSingle")]
    public class CustomerSingle : Microsoft.OData.Client.DataServiceQuerySingle<Customer>
    {
        public CustomerSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path) 
        {
        }

        public CustomerSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable) 
        {
        }

        public CustomerSingle(Microsoft.OData.Client.DataServiceQuerySingle<Customer> query)
            : base(query) 
        {
        }

        /// <summary>
        /// There are no comments for Property HomeAddress in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        [Microsoft.OData.Client.OriginalNameAttribute("HomeAddress")]
        public AddressSingle HomeAddress
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._HomeAddress == null))
                {
                    this._HomeAddress = new AddressSingle(this.Context, GetPath("HomeAddress"));
                }
                return this._HomeAddress;
            }
        }
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private AddressSingle _HomeAddress;
        
        /// <summary>
        /// There are no comments for Property Vehicles in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        [Microsoft.OData.Client.OriginalNameAttribute("Vehicles")]
        public Microsoft.OData.Client.DataServiceQuery<Vehicle> Vehicles
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._Vehicles == null))
                {
                    this._Vehicles = this.Context.CreateQuery<Vehicle>(GetPath("Vehicles"));
                }
                return this._Vehicles;
            }
        }
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private Microsoft.OData.Client.DataServiceQuery<Vehicle> _Vehicles;
    }
    /// <summary>
    /// There are no comments for VehicleSingle in the schema.
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("VehicleSingle")]
    public class VehicleSingle : Microsoft.OData.Client.DataServiceQuerySingle<Vehicle>
    {
        public VehicleSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path) 
        {
        }

        public VehicleSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable) 
        {
        }

        public VehicleSingle(Microsoft.OData.Client.DataServiceQuerySingle<Vehicle> query)
            : base(query) 
        {
        }

        /// <summary>
        /// There are no comments for Property Customer in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        [Microsoft.OData.Client.OriginalNameAttribute("Customer")]
        public CustomerSingle Customer
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._Customer == null))
                {
                    this._Customer = new CustomerSingle(this.Context, GetPath("Customer"));
                }
                return this._Customer;
            }
        }
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private CustomerSingle _Customer;
        
        /// <summary>
        /// There are no comments for Property WorkOrders in the schema.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        [Microsoft.OData.Client.OriginalNameAttribute("WorkOrders")]
        public Microsoft.OData.Client.DataServiceQuery<WorkOrder> WorkOrders
        {
            get
            {
                if (!this.IsComposable)
                {
                    throw new System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._WorkOrders == null))
                {
                    this._WorkOrders = this.Context.CreateQuery<WorkOrder>(GetPath("WorkOrders"));
                }
                return this._WorkOrders;
            }
        }
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "7.5.1")]
        private Microsoft.OData.Client.DataServiceQuery<WorkOrder> _WorkOrders;
    }
}
