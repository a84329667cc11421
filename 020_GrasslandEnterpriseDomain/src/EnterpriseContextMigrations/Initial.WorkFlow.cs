/*
 * Defines an Entity Framework 6 code-first migration that creates five tables in the Grassland
 * schema for documents, comments, approval steps, approval comments and tasks. Each table has an
 * auto-incrementing integer primary key and no other keys or indexes. Every table is built the
 * same way: a column lambda passed to CreateTable, then PrimaryKey on the identity column. The
 * class is partial, so its migration metadata can live in another part of the class.
 */
using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace Grassland.Enterprise.Domain.EnterpriseContextMigrations
{
    public sealed partial class Initial : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// The migrations runner calls Up when it applies this migration, and each CreateTable
        /// queues one table-creation operation. No table declares a foreign key, so the five calls
        /// do not depend on one another and their order is free.
        /// </summary>
        public override void Up()
        {
            // Strings with maxLength 4000 get a bounded column, while _Work_Flow_Comment has no
            // maxLength and so becomes an unbounded string. _Work_Flow_DocumentFlowMarkValue uses
            // c.Int() with no argument, which makes it the one nullable integer here. Every other
            // int, bool and DateTime column is non-nullable, so each insert must supply them.
            CreateTable(
                "Grassland.Dictionary_sys_document",
                c => new
                {
                    _Sys_Document_ID = c.Int(nullable: false, identity: true),
                    _Work_BusinessControlCode = c.String(maxLength: 4000),
                    _Sys_Definition_DocumentCode = c.String(maxLength: 4000),
                    _Sys_Entry_DocumentFromArchitecture = c.String(maxLength: 4000),
                    _Work_Flow_DocumentState = c.Int(nullable: false),
                    _sys_document_execution_commandtype = c.Int(nullable: false),
                    _Work_Flow_DocumentFlowMarkValue = c.Int(),
                    _Work_Flow_ApprovalCommentsDate = c.DateTime(nullable: false),
                    _Work_Flow_ApprovalCommentsContent = c.String(maxLength: 4000),
                    _Work_Flow_ApprovalCommentsState = c.Int(nullable: false),
                    _sys_user_login_id = c.Int(nullable: false),
                    _Work_Flow_LastModificationDate = c.String(maxLength: 4000),
                    _Work_Flow_IsApprovedProcessed = c.Boolean(nullable: false),
                    _Work_Flow_LastProcessingDate = c.String(maxLength: 4000),
                    _Work_Flow_ApprovedProcessingComment = c.String(maxLength: 4000),
                    _Work_Flow_TaskDate = c.DateTime(nullable: false),
                    _Work_Flow_CommentContent = c.String(maxLength: 4000),
                    _Work_Flow_ConfirmDate = c.DateTime(nullable: false),
                    _Work_Flow_IsCompleted = c.Boolean(nullable: false),
                    _Work_Flow_Comment = c.String(),
                    _Sys_New_Activity = c.Int(nullable: false),
                })
                .PrimaryKey(t => t._Sys_Document_ID);
            
            // _Work_Flow_Comment_Comment is the only required string, so a row cannot be saved
            // without comment text. The department ID is decimal with precision 15 and scale 5,
            // which leaves 10 digits before the point and 5 after: 1234567890.12345 fits, and
            // 12345678901 does not.
            CreateTable(
                "Grassland.Work_Flow_Comment",
                c => new
                {
                    _Work_Flow_Comment_ID = c.Int(nullable: false, identity: true),
                    _Work_Flow_Comment_Comment = c.String(nullable: false, maxLength: 4000),
                    _Work_Flow_Comment_CommentDate = c.String(maxLength: 4000),
                    _Work_Flow_Comment_CommentType = c.String(maxLength: 4000),
                    _Work_Flow_Comment_User_ID = c.Int(nullable: false),
                    _Work_Flow_Comment_User_Name = c.String(maxLength: 4000),
                    _Work_Flow_Comment_User_BelongsToDepartment_ID = c.Decimal(precision: 15, scale: 5),
                    _Work_Flow_Comment_User_BelongsToDepartment_Name = c.String(maxLength: 4000),
                    _Work_Flow_Comment_User_BelongsToDepartment_Description = c.String(maxLength: 4000),
                    _Work_Flow_Comment_User_CreateDate = c.DateTime(nullable: false),
                    _Work_Flow_Comment_User_CreateUser = c.String(maxLength: 4000),
                    _Work_Flow_Comment_User_ModifyDate = c.DateTime(nullable: false),
                    _Work_Flow_Comment_User_IsLocked = c.Boolean(nullable: false),
                    _Work_Flow_Comment_User_UserCode = c.String(),
                    _Work_Flow_Comment_User_BelongsToDepartment_order = c.Int(nullable: false),
                })
                .PrimaryKey(t => t._Work_Flow_Comment_ID);
            
            // Only Work_Flow_Approve_StepNodeCode is a required string. The approval user and
            // department IDs are strings here but integers or decimals in the comment table, so
            // matching users across the two tables needs a type conversion. The create and modify
            // dates are non-nullable DateTime, while the confirm date is text.
            CreateTable(
                "Grassland.Work_Flow_Approve",
                c => new
                {
                    Work_Flow_Approve_ID = c.Int(nullable: false, identity: true),
                    Work_Flow_Approve_StepNodeCode = c.String(nullable: false, maxLength: 4000),
                    Work_Flow_Approve_SkipThis = c.String(maxLength: 4000),
                    Work_Flow_Approve_Condition_Option = c.String(maxLength: 4000),
                    Work_Flow_Approve_ConfirmDate = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_ID = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_Name = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_BelongsToDepartment_ID = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_BelongsToDepartment_Name = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_BelongsToDepartment_Description = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_BelongsToDepartment_Code = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_CreateDate = c.DateTime(nullable: false),
                    Work_Flow_Approve_ApprovalUser_CreateUser = c.String(maxLength: 4000),
                    Work_Flow_Approve_ApprovalUser_ModifyDate = c.DateTime(nullable: false),
                    Work_Flow_Approve_ApprovalUser_IsLocked = c.Boolean(nullable: false),
                    Work_Flow_Approve_ApprovalUser_UserCode = c.String(),
                    Work_Flow_Approve_ApprovalUser_BelongsToDepartment_order = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Work_Flow_Approve_ID);
            
            // Work_Flow_Approve_Skip_ID is a non-nullable int with no foreign key. The database
            // therefore never checks that it matches a row in any other table, and each insert
            // must supply a value. CommentType has no maxLength and is unbounded.
            CreateTable(
                "Grassland.Work_Flow_Approve_Comment",
                c => new
                {
                    Work_Flow_Approve_Comment_ID = c.Int(nullable: false, identity: true),
                    Work_Flow_Approve_Comment_Comment = c.String(maxLength: 4000),
                    Work_Flow_Approve_Comment_CommentDate = c.String(maxLength: 4000),
                    Work_Flow_Approve_Comment_CommentType = c.String(),
                    Work_Flow_Approve_Skip_ID = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Work_Flow_Approve_Comment_ID);
            
            // ParentTask_ID, ParentGroupTask_ID and Archive_ID are plain non-nullable ints with no
            // key constraint, so a task without a parent must still store some integer there.
            // TaskPriority is a double, while TaskCompletionRate is decimal(15,5), so a value such
            // as 0.75 or 75.5 is stored exactly.
            CreateTable(
                "Grassland.WorkFlow_Task",
                c => new
                {
                    WorkFlow_Task_ID = c.Int(nullable: false, identity: true),
                    TaskLevel = c.String(maxLength: 4000),
                    TaskState = c.String(maxLength: 4000),
                    TaskType = c.String(maxLength: 4000),
                    TaskName = c.String(maxLength: 4000),
                    TaskPriority = c.Double(nullable: false),
                    TaskCompletionRate = c.Decimal(nullable: false, precision: 15, scale: 5),
                    DocumentApprovalType = c.Int(nullable: false),
                    ParentTask_ID = c.Int(nullable: false),
                    ParentGroupTask_ID = c.Int(nullable: false),
                    GroupTaskNodeIdentifier = c.String(),
                    Archive_ID = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.WorkFlow_Task_ID);
            
        }
    }
}
