-- 职工健康档案管理系统: the database's tables and the data a new installation starts with.
-- T-SQL for SQL Server; the stand-in (stubs/sqlserver) runs it when it creates the database.

-- Installation: unit name, serial number (sn) and the DES-encrypted first day of the trial (start).
create table t_system_info (
    id int identity(1,1) primary key,
    custom nvarchar(100) null,
    sn varchar(200) null,
    start varchar(200) null
)

create table t_system_department (
    id int identity(1,1) primary key,
    parent_id int not null default 0,      -- 0 for a top department
    dept_name nvarchar(100) null,
    sort_id int null
)

-- Staff (user_id is the staff number and login name); flag '1' makes the user change the password.
create table t_system_user (
    id int identity(1,1) primary key,
    user_id varchar(50) not null unique,
    user_name nvarchar(50) null,
    password varchar(50) null,
    sex nvarchar(10) null,
    birth_date datetime null,
    dept_id int null,
    flag varchar(10) null,
    work_type nvarchar(50) null,
    job_date datetime null,
    factory_date datetime null,
    blood nvarchar(10) null,
    mate nvarchar(50) null,
    health nvarchar(200) null,
    cure nvarchar(500) null,
    memo nvarchar(500) null
)

-- Base data, grouped by info_type; the roles are the rows of type 角色类型, info_code 'system' the administrator.
create table t_system_baseinfo (
    id int identity(1,1) primary key,
    info_type nvarchar(50) null,
    info_name nvarchar(100) null,
    info_desc nvarchar(200) null,
    info_code varchar(50) null,
    sort_id int null,
    if_valid int null
)

-- The base data of another version (sys/info.aspx.cs, sys/info_edit.cs).
create table t_database (
    id int identity(1,1) primary key,
    info_type nvarchar(50) null,
    info_name nvarchar(100) null,
    info_desc nvarchar(200) null,
    info_code varchar(50) null,
    sort_id int null
)

create table t_system_role_user (
    id int identity(1,1) primary key,
    role_id int not null,                  -- t_system_baseinfo.id of a 角色类型 row
    user_id varchar(50) not null
)

-- Menu: groups have farther_id 0; an item's url is relative to list.aspx.
create table t_system_menu (
    id int identity(1,1) primary key,
    menu_name nvarchar(50) null,
    farther_id int not null default 0,
    url varchar(200) null,
    sort_id int null
)

create table t_system_role_right (
    id int identity(1,1) primary key,
    role_id int not null,
    menu_id int not null,
    if_add int not null default 0,
    if_modify int not null default 0,
    if_delete int not null default 0,
    if_query int not null default 0,
    if_print int not null default 0,
    if_check int not null default 0
)

create table t_system_user_right (
    id int identity(1,1) primary key,
    user_id varchar(50) not null,
    menu_id int not null,
    if_add int not null default 0,
    if_modify int not null default 0,
    if_delete int not null default 0,
    if_query int not null default 0,
    if_print int not null default 0,
    if_check int not null default 0
)

-- Roles, members and rights of another version (sys/UserMenu.cs).
create table t_system_rose (
    id int identity(1,1) primary key,
    rose_name nvarchar(50) null,
    rose_desc nvarchar(200) null
)

create table t_system_rose_user (
    id int identity(1,1) primary key,
    rose_id int not null,
    user_id varchar(50) not null
)

create table t_system_rose_right (
    id int identity(1,1) primary key,
    rose_id int not null,
    menu_id int not null,
    if_add int not null default 0,
    if_modify int not null default 0,
    if_delete int not null default 0,
    if_query int not null default 0,
    if_print int not null default 0,
    if_check int not null default 0
)

-- Check items: each check type (type) has items r1, r2, ... that name the columns of t_check_info.
create table t_info (
    id int identity(1,1) primary key,
    type nvarchar(50) null,
    item varchar(10) null,
    item_name nvarchar(100) null,
    sort_id int null
)

-- Check records: one row per check, item values in r1 ... r50.
create table t_check_info (
    id int identity(1,1) primary key,
    user_id varchar(50) null,
    check_date datetime null,
    check_type nvarchar(50) null,
    report_date datetime null,
    doctor nvarchar(50) null,
    result nvarchar(1000) null,
    r1 nvarchar(200) null, r2 nvarchar(200) null, r3 nvarchar(200) null, r4 nvarchar(200) null, r5 nvarchar(200) null,
    r6 nvarchar(200) null, r7 nvarchar(200) null, r8 nvarchar(200) null, r9 nvarchar(200) null, r10 nvarchar(200) null,
    r11 nvarchar(200) null, r12 nvarchar(200) null, r13 nvarchar(200) null, r14 nvarchar(200) null, r15 nvarchar(200) null,
    r16 nvarchar(200) null, r17 nvarchar(200) null, r18 nvarchar(200) null, r19 nvarchar(200) null, r20 nvarchar(200) null,
    r21 nvarchar(200) null, r22 nvarchar(200) null, r23 nvarchar(200) null, r24 nvarchar(200) null, r25 nvarchar(200) null,
    r26 nvarchar(200) null, r27 nvarchar(200) null, r28 nvarchar(200) null, r29 nvarchar(200) null, r30 nvarchar(200) null,
    r31 nvarchar(200) null, r32 nvarchar(200) null, r33 nvarchar(200) null, r34 nvarchar(200) null, r35 nvarchar(200) null,
    r36 nvarchar(200) null, r37 nvarchar(200) null, r38 nvarchar(200) null, r39 nvarchar(200) null, r40 nvarchar(200) null,
    r41 nvarchar(200) null, r42 nvarchar(200) null, r43 nvarchar(200) null, r44 nvarchar(200) null, r45 nvarchar(200) null,
    r46 nvarchar(200) null, r47 nvarchar(200) null, r48 nvarchar(200) null, r49 nvarchar(200) null, r50 nvarchar(200) null
)

-- Approval flow steps (pagebase.flow1); condition is 'expression;state;role'.
create table t_flow_define (
    id int identity(1,1) primary key,
    flow_id varchar(50) null,
    cur_role varchar(50) null,
    cur_approve_state varchar(10) null,
    next_role varchar(50) null,
    next_approve_state varchar(10) null,
    condition varchar(200) null
)

-- ---- data of a new installation ----

-- No serial number and no trial start yet: the first login starts the trial.
insert into t_system_info(custom, sn, start) values ('', '', '')

insert into t_system_baseinfo(info_type, info_name, info_desc, info_code, sort_id, if_valid) values ('角色类型', '系统管理员', '管理本系统', 'system', 1, 1)
insert into t_system_baseinfo(info_type, info_name, info_desc, info_code, sort_id, if_valid) values ('角色类型', '员工', '查看本人的体检记录', 'employee', 2, 1)

insert into t_system_department(parent_id, dept_name, sort_id) values (0, '本单位', 1)

insert into t_system_user(user_id, user_name, password, sex, dept_id, flag)
    select 'admin', '管理员', 'admin', '男', id, '0' from t_system_department where dept_name = '本单位'

insert into t_system_role_user(role_id, user_id)
    select id, 'admin' from t_system_baseinfo where info_type = '角色类型' and info_code = 'system'

-- A check type to start from (its items name the columns r1... of t_check_info), for the import template.
insert into t_info(type, item, item_name, sort_id) values ('常规体检', 'r1', '血压', 1)
insert into t_info(type, item, item_name, sort_id) values ('常规体检', 'r2', '心率', 2)
insert into t_info(type, item, item_name, sort_id) values ('常规体检', 'r3', '血糖', 3)
insert into t_info(type, item, item_name, sort_id) values ('常规体检', 'r4', '胸部X线', 4)

insert into t_system_menu(menu_name, farther_id, url, sort_id) values ('档案管理', 0, '', 1)
insert into t_system_menu(menu_name, farther_id, url, sort_id) values ('系统管理', 0, '', 2)

insert into t_system_menu(menu_name, farther_id, url, sort_id) select '部门人员', id, 'aspx/dangan/frm_dept_person.aspx', 1 from t_system_menu where menu_name = '档案管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '体检记录', id, 'aspx/dangan/frm_check_person.aspx', 2 from t_system_menu where menu_name = '档案管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '健康查询', id, 'aspx/dangan/jkcx.aspx', 3 from t_system_menu where menu_name = '档案管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '健康统计', id, 'aspx/dangan/jktj.aspx', 4 from t_system_menu where menu_name = '档案管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '体检导入', id, 'aspx/dangan/upload.aspx', 5 from t_system_menu where menu_name = '档案管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '人员导入', id, 'aspx/dangan/imp_person_grid.aspx', 6 from t_system_menu where menu_name = '档案管理' and farther_id = 0

insert into t_system_menu(menu_name, farther_id, url, sort_id) select '角色成员', id, 'aspx/sys/frm_role_user.aspx', 1 from t_system_menu where menu_name = '系统管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '基础数据', id, 'aspx/sys/frm_base_info.aspx', 2 from t_system_menu where menu_name = '系统管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '体检项目', id, 'aspx/sys/frm_type_baseinfo.aspx', 3 from t_system_menu where menu_name = '系统管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '系统注册', id, 'aspx/sys/notice.aspx', 4 from t_system_menu where menu_name = '系统管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '数据备份', id, 'aspx/sys/backup.aspx', 5 from t_system_menu where menu_name = '系统管理' and farther_id = 0
insert into t_system_menu(menu_name, farther_id, url, sort_id) select '修改密码', id, 'aspx/dangan/changepassword.aspx', 6 from t_system_menu where menu_name = '系统管理' and farther_id = 0

-- The administrator role may do everything on every menu row (list.aspx shows the rows with if_query = 1).
insert into t_system_role_right(role_id, menu_id, if_add, if_modify, if_delete, if_query, if_print, if_check)
    select r.id, m.id, 1, 1, 1, 1, 1, 1 from t_system_baseinfo r, t_system_menu m where r.info_type = '角色类型' and r.info_code = 'system'

-- Two staff members with the 员工 role (the login tests use them): 1001 goes to his records, 1002 (flag '1')
-- first has to change his password; 1001 may also open 修改密码 from the menu by a right of his own.
insert into t_system_user(user_id, user_name, password, sex, dept_id, flag)
    select '1001', '张三', '1001', '男', id, '0' from t_system_department where dept_name = '本单位'
insert into t_system_user(user_id, user_name, password, sex, dept_id, flag)
    select '1002', '李四', '1002', '女', id, '1' from t_system_department where dept_name = '本单位'
insert into t_system_role_user(role_id, user_id) select id, '1001' from t_system_baseinfo where info_type = '角色类型' and info_code = 'employee'
insert into t_system_role_user(role_id, user_id) select id, '1002' from t_system_baseinfo where info_type = '角色类型' and info_code = 'employee'
insert into t_system_user_right(user_id, menu_id, if_query) select '1001', id, 1 from t_system_menu where menu_name = '修改密码'
