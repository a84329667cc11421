/*
 * Describes the column layouts for three kinds of tables built by the Initial migration. Each
 * private factory takes the ColumnBuilder that EF6's CreateTable passes in and returns an object
 * whose properties define the columns. EF takes each property name as the column name and each
 * property's ColumnModel as that column's type, length and nullability. Each call creates new
 * ColumnModel objects, so two tables that share a layout still get separate column definitions.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Model;
    
namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class Initial : DbMigration
    {
        /// <summary>
        /// Ten-column layout returned by both uq and us. It holds a generated key, two short text
        /// fields, audit stamps, an active flag, a free-form text blob and a version counter.
        /// </summary>
        private sealed class AuditedEntityColumns
        {
            public ColumnModel Id { get; set; }
            public ColumnModel Name { get; set; }
            public ColumnModel Code { get; set; }
            public ColumnModel CreatedBy { get; set; }
            public ColumnModel CreatedOn { get; set; }
            public ColumnModel ModifiedBy { get; set; }
            public ColumnModel ModifiedOn { get; set; }
            public ColumnModel IsActive { get; set; }
            public ColumnModel ExtendedProperties { get; set; }
            public ColumnModel Version { get; set; }
        }

        /// <summary>
        /// Twenty-nine-column layout returned by ur. It holds the same audit, flag, blob and
        /// version columns as AuditedEntityColumns, plus numeric, hierarchy, contact and address
        /// columns.
        /// </summary>
        private sealed class DetailedEntityColumns
        {
            public ColumnModel Id { get; set; }
            public ColumnModel Kind { get; set; }
            public ColumnModel Ratio { get; set; }
            public ColumnModel Amount { get; set; }
            public ColumnModel Limit { get; set; }
            public ColumnModel Name { get; set; }
            public ColumnModel Code { get; set; }
            public ColumnModel Level { get; set; }
            public ColumnModel ParentId { get; set; }
            public ColumnModel ManagerId { get; set; }
            public ColumnModel LocationId { get; set; }
            public ColumnModel Phone { get; set; }
            public ColumnModel Fax { get; set; }
            public ColumnModel Email { get; set; }
            public ColumnModel SortOrder { get; set; }
            public ColumnModel Street { get; set; }
            public ColumnModel City { get; set; }
            public ColumnModel Region { get; set; }
            public ColumnModel PostalCode { get; set; }
            public ColumnModel Status { get; set; }
            public ColumnModel Country { get; set; }
            public ColumnModel Description { get; set; }
            public ColumnModel CreatedBy { get; set; }
            public ColumnModel CreatedOn { get; set; }
            public ColumnModel ModifiedBy { get; set; }
            public ColumnModel ModifiedOn { get; set; }
            public ColumnModel IsActive { get; set; }
            public ColumnModel ExtendedProperties { get; set; }
            public ColumnModel Version { get; set; }
        }

        /// <summary>
        /// Twelve-column layout returned by ut. It has decimal money and hours columns, nullable
        /// integer reference columns, a status, and the blob and version columns, but no audit
        /// stamps or active flag.
        /// </summary>
        private sealed class LinkedEntityColumns
        {
            public ColumnModel Id { get; set; }
            public ColumnModel Salary { get; set; }
            public ColumnModel Allowance { get; set; }
            public ColumnModel Title { get; set; }
            public ColumnModel DepartmentId { get; set; }
            public ColumnModel DivisionId { get; set; }
            public ColumnModel WorkingHours { get; set; }
            public ColumnModel Status { get; set; }
            public ColumnModel ManagerId { get; set; }
            public ColumnModel AliasId { get; set; }
            public ColumnModel ExtendedProperties { get; set; }
            public ColumnModel Version { get; set; }
        }

        /// <summary>
        /// Columns built without nullable: false leave IsNullable unset, which EF treats as
        /// nullable. Here that means Name, Code, CreatedBy, ModifiedBy and ExtendedProperties
        /// accept NULL, while the dates, IsActive and Version must always be supplied.
        /// </summary>
        private static AuditedEntityColumns uq(ColumnBuilder c)
        {
            // Each bounded string uses maxLength 4000, the largest fixed nvarchar length on SQL
            // Server. ExtendedProperties has no maxLength, so it gets the provider's unbounded
            // string type and can hold text longer than 4000 characters.
            return new AuditedEntityColumns
            {
                Id = c.Int(nullable: false, identity: true, annotationValues: null),
                Name = c.String(maxLength: 4000, annotationValues: null),
                Code = c.String(maxLength: 4000, annotationValues: null),
                CreatedBy = c.String(maxLength: 4000, annotationValues: null),
                CreatedOn = c.DateTime(nullable: false, annotationValues: null),
                ModifiedBy = c.String(maxLength: 4000, annotationValues: null),
                ModifiedOn = c.DateTime(nullable: false, annotationValues: null),
                IsActive = c.Boolean(nullable: false, annotationValues: null),
                ExtendedProperties = c.String(annotationValues: null),
                Version = c.Int(nullable: false, annotationValues: null),
            };
        }

        /// <summary>
        /// Kind, Level, SortOrder and Status are non-nullable ints, so every insert must give them
        /// a value. ParentId, ManagerId and LocationId are nullable ints, so a row may leave them
        /// empty.
        /// </summary>
        private static DetailedEntityColumns ur(ColumnBuilder c)
        {
            // Amount and Limit use precision 15 with scale 5, which leaves 10 digits before the
            // point. The largest storable value is 9999999999.99999, and a value such as 1.234567
            // is rounded or rejected at the fifth decimal. Ratio is a nullable double, so it is
            // stored approximately rather than exactly.
            return new DetailedEntityColumns
            {
                Id = c.Int(nullable: false, identity: true, annotationValues: null),
                Kind = c.Int(nullable: false, annotationValues: null),
                Ratio = c.Double(annotationValues: null),
                Amount = c.Decimal(precision: 15, scale: 5, annotationValues: null),
                Limit = c.Decimal(precision: 15, scale: 5, annotationValues: null),
                Name = c.String(maxLength: 4000, annotationValues: null),
                Code = c.String(maxLength: 4000, annotationValues: null),
                Level = c.Int(nullable: false, annotationValues: null),
                ParentId = c.Int(annotationValues: null),
                ManagerId = c.Int(annotationValues: null),
                LocationId = c.Int(annotationValues: null),
                Phone = c.String(maxLength: 4000, annotationValues: null),
                Fax = c.String(maxLength: 4000, annotationValues: null),
                Email = c.String(maxLength: 4000, annotationValues: null),
                SortOrder = c.Int(nullable: false, annotationValues: null),
                Street = c.String(maxLength: 4000, annotationValues: null),
                City = c.String(maxLength: 4000, annotationValues: null),
                Region = c.String(maxLength: 4000, annotationValues: null),
                PostalCode = c.String(maxLength: 4000, annotationValues: null),
                Status = c.Int(nullable: false, annotationValues: null),
                Country = c.String(maxLength: 4000, annotationValues: null),
                Description = c.String(maxLength: 4000, annotationValues: null),
                CreatedBy = c.String(maxLength: 4000, annotationValues: null),
                CreatedOn = c.DateTime(nullable: false, annotationValues: null),
                ModifiedBy = c.String(maxLength: 4000, annotationValues: null),
                ModifiedOn = c.DateTime(nullable: false, annotationValues: null),
                IsActive = c.Boolean(nullable: false, annotationValues: null),
                ExtendedProperties = c.String(annotationValues: null),
                Version = c.Int(nullable: false, annotationValues: null),
            };
        }

        /// <summary>
        /// Builds the same ten columns as uq. A separate method still gives its table its own set
        /// of ColumnModel objects, so changing one layout here leaves the other table's columns
        /// unchanged.
        /// </summary>
        private static AuditedEntityColumns us(ColumnBuilder c)
        {
            return new AuditedEntityColumns
            {
                Id = c.Int(nullable: false, identity: true, annotationValues: null),
                Name = c.String(maxLength: 4000, annotationValues: null),
                Code = c.String(maxLength: 4000, annotationValues: null),
                CreatedBy = c.String(maxLength: 4000, annotationValues: null),
                CreatedOn = c.DateTime(nullable: false, annotationValues: null),
                ModifiedBy = c.String(maxLength: 4000, annotationValues: null),
                ModifiedOn = c.DateTime(nullable: false, annotationValues: null),
                IsActive = c.Boolean(nullable: false, annotationValues: null),
                ExtendedProperties = c.String(annotationValues: null),
                Version = c.Int(nullable: false, annotationValues: null),
            };
        }

        /// <summary>
        /// Id is the only identity column, so the database generates it on insert. Status and
        /// Version are the only non-nullable columns. Every other column in this set may be NULL.
        /// </summary>
        private static LinkedEntityColumns ut(ColumnBuilder c)
        {
            // Salary, Allowance and WorkingHours share the decimal(15,5) shape. For example, 37.5
            // working hours is stored as 37.50000, and anything above ten integer digits will not
            // fit.
            return new LinkedEntityColumns
            {
                Id = c.Int(nullable: false, identity: true, annotationValues: null),
                Salary = c.Decimal(precision: 15, scale: 5, annotationValues: null),
                Allowance = c.Decimal(precision: 15, scale: 5, annotationValues: null),
                Title = c.String(maxLength: 4000, annotationValues: null),
                DepartmentId = c.Int(annotationValues: null),
                DivisionId = c.Int(annotationValues: null),
                WorkingHours = c.Decimal(precision: 15, scale: 5, annotationValues: null),
                Status = c.Int(nullable: false, annotationValues: null),
                ManagerId = c.Int(annotationValues: null),
                AliasId = c.Int(annotationValues: null),
                ExtendedProperties = c.String(annotationValues: null),
                Version = c.Int(nullable: false, annotationValues: null),
            };
        }
    }
}
