-- 参考数据库 Database\temp.db 的建库脚本：文件不存在时由 SqlData 按本文本建库，
-- 补丁 1.4.38_1/1.4.38_3 从这里把临床意义与参考值拷到本地数据库。
-- 每个物种 × 项目 × 性别(0 雄 1 雌 2 中性) × 年龄类型(0 幼年 1 成年) × 单位(0 国际 1 英制)一行；
-- 英制值 = 国际值 × G2En；默认选中雄性成年一行。llimitLine/ulimitLine 为仪器可测范围。
CREATE TABLE t_ProjectClinical (ProjectName TEXT PRIMARY KEY, Clinical_ch TEXT NOT NULL DEFAULT '', Clinical_en TEXT NOT NULL DEFAULT '');
CREATE TABLE t_Project (ProjectName TEXT NOT NULL, ChineseName TEXT NOT NULL DEFAULT '', llimit TEXT NOT NULL, ulimit TEXT NOT NULL, unit TEXT NOT NULL DEFAULT '',
 species TEXT NOT NULL, sex TEXT NOT NULL, UnitType TEXT NOT NULL, AgeType TEXT NOT NULL, IsSelected INTEGER NOT NULL DEFAULT 0, G2En TEXT NOT NULL DEFAULT '1',
 llimitLine TEXT NOT NULL, ulimitLine TEXT NOT NULL);
CREATE TABLE t_Project_En AS SELECT * FROM t_Project WHERE 0;

CREATE TEMP TABLE items (name, cn, si, cu, g2en, lo, up, llo, lup, cl_ch, cl_en);
INSERT INTO items VALUES
 ('ALB', '白蛋白', 'g/L', 'g/dL', 0.1, 23, 40, 10, 60, '升高见于脱水；降低见于肝功能不全、蛋白丢失性肾病或肠病、营养不良。', 'High in dehydration; low in liver insufficiency, protein-losing kidney or gut disease and malnutrition.'),
 ('ALB/GLOB', '白球比', '', '', 1, 0.5, 1.7, 0, 100, '降低提示球蛋白升高(慢性炎症、感染)或白蛋白降低。', 'Low when globulin rises (chronic inflammation, infection) or albumin falls.'),
 ('ALKP', '碱性磷酸酶', 'U/L', 'U/L', 1, 20, 150, 10, 2000, '升高见于胆汁淤积、肝病、幼龄骨骼生长、肾上腺皮质功能亢进及类固醇用药。', 'High in cholestasis, liver disease, bone growth of the young, hyperadrenocorticism and steroid treatment.'),
 ('ALT', '丙氨酸氨基转移酶', 'U/L', 'U/L', 1, 10, 100, 10, 1000, '升高提示肝细胞损伤。', 'High in liver cell injury.'),
 ('AMY', '淀粉酶', 'U/L', 'U/L', 1, 500, 1500, 100, 2500, '升高见于胰腺炎和肾功能降低。', 'High in pancreatitis and reduced kidney function.'),
 ('AST', '天门冬氨酸氨基转移酶', 'U/L', 'U/L', 1, 0, 50, 10, 1000, '升高见于肝细胞或肌肉损伤及溶血。', 'High in liver cell or muscle injury and hemolysis.'),
 ('AST/ALT', '谷草/谷丙比值', '', '', 1, 0.3, 2, 0, 100, '比值升高多见于肌肉损伤，降低多见于肝细胞损伤。', 'A high ratio points to muscle injury, a low one to liver cell injury.'),
 ('BUN', '尿素氮', 'mmol/L', 'mg/dL', 2.8, 2.5, 9.6, 0.7, 46.4, '升高见于肾前性(脱水)、肾性或肾后性氮质血症及高蛋白饮食；降低见于肝功能不全。', 'High in prerenal (dehydration), renal or postrenal azotemia and high-protein diet; low in liver insufficiency.'),
 ('BUN/CRE', '尿素氮/肌酐比值', '', '', 1, 10, 27, 0, 100, '升高提示肾前性氮质血症或消化道出血；降低见于肝病或低蛋白饮食。', 'High in prerenal azotemia or gut bleeding; low in liver disease or low-protein diet.'),
 ('CHOL', '总胆固醇', 'mmol/L', 'mg/dL', 38.67, 2.8, 8.3, 1.3, 13, '升高见于甲状腺功能减退、糖尿病、胆汁淤积、肾病综合征；降低见于肝功能不全、蛋白丢失性肠病。', 'High in hypothyroidism, diabetes, cholestasis and nephrotic syndrome; low in liver insufficiency and protein-losing enteropathy.'),
 ('CK', '肌酸激酶', 'U/L', 'U/L', 1, 10, 200, 10, 2000, '升高见于肌肉损伤、剧烈运动和肌内注射。', 'High in muscle injury, hard exercise and intramuscular injection.'),
 ('CO2', '二氧化碳', 'mmol/L', 'mmol/L', 1, 17, 24, 5, 50, '降低见于代谢性酸中毒；升高见于代谢性碱中毒。', 'Low in metabolic acidosis; high in metabolic alkalosis.'),
 ('CRE', '肌酐', 'umol/L', 'mg/dL', 0.0113, 44, 159, 18, 1768, '升高见于肾小球滤过率下降(肾前性、肾性、肾后性)；降低见于肌肉量减少。', 'High when glomerular filtration falls (prerenal, renal, postrenal); low with reduced muscle mass.'),
 ('Ca', '钙', 'mmol/L', 'mg/dL', 4.008, 1.98, 3, 1, 4, '升高见于恶性肿瘤、甲状旁腺功能亢进、肾衰竭；降低见于低白蛋白血症、产后低钙、肾衰竭。', 'High in malignancy, hyperparathyroidism and kidney failure; low in hypoalbuminemia, eclampsia and kidney failure.'),
 ('Cl', '氯', 'mmol/L', 'mmol/L', 1, 109, 122, 80, 150, '升高见于脱水、代谢性酸中毒；降低见于呕吐、代谢性碱中毒。', 'High in dehydration and metabolic acidosis; low in vomiting and metabolic alkalosis.'),
 ('DBIL', '直接胆红素', 'umol/L', 'mg/dL', 0.0585, 0, 3.4, 0, 170, '升高见于胆汁淤积和肝胆疾病。', 'High in cholestasis and hepatobiliary disease.'),
 ('GGT', 'γ-谷氨酰转移酶', 'U/L', 'U/L', 1, 0, 11, 5, 1200, '升高见于胆汁淤积、胆道疾病及类固醇用药。', 'High in cholestasis, biliary disease and steroid treatment.'),
 ('GLOB', '球蛋白', 'g/L', 'g/dL', 0.1, 25, 45, 10, 100, '升高见于慢性炎症、感染、免疫介导性疾病和肿瘤；降低见于失血、蛋白丢失性肠病。', 'High in chronic inflammation, infection, immune-mediated disease and tumours; low in blood loss and protein-losing enteropathy.'),
 ('GLU', '葡萄糖', 'mmol/L', 'mg/dL', 18, 4.1, 7.9, 0.6, 38.9, '升高见于糖尿病、应激、类固醇用药；降低见于胰岛素瘤、败血症、幼龄动物饥饿、样本放置过久。', 'High in diabetes, stress and steroid treatment; low in insulinoma, sepsis, fasting of the young and old samples.'),
 ('IBIL', '间接胆红素', 'umol/L', 'mg/dL', 0.0585, 0, 6.8, 0, 500, '升高见于溶血性疾病。', 'High in hemolytic disease.'),
 ('K', '钾', 'mmol/L', 'mmol/L', 1, 3.5, 5.8, 1.5, 8.5, '升高见于肾衰竭、尿路阻塞、肾上腺皮质功能减退；降低见于呕吐腹泻、利尿剂、慢性肾病。', 'High in kidney failure, urinary obstruction and hypoadrenocorticism; low in vomiting, diarrhoea, diuretics and chronic kidney disease.'),
 ('LDH', '乳酸脱氢酶', 'U/L', 'U/L', 1, 40, 400, 50, 2000, '升高见于肝脏、骨骼肌、心肌损伤及溶血。', 'High in liver, skeletal or heart muscle injury and hemolysis.'),
 ('Mg', '镁', 'mmol/L', 'mg/dL', 2.431, 0.7, 1, 0.2, 2.5, '升高见于肾衰竭；降低见于吸收不良、利尿和糖尿病。', 'High in kidney failure; low in malabsorption, diuresis and diabetes.'),
 ('Na', '钠', 'mmol/L', 'mmol/L', 1, 144, 160, 85, 180, '升高见于脱水、饮水不足；降低见于呕吐腹泻、肾上腺皮质功能减退。', 'High in dehydration and water deprivation; low in vomiting, diarrhoea and hypoadrenocorticism.'),
 ('Na/K', '钠/钾比值', '', '', 1, 27, 40, 0, 100, '降低提示肾上腺皮质功能减退、肾衰竭或体腔积液。', 'Low in hypoadrenocorticism, kidney failure or body cavity effusion.'),
 ('PHOS', '无机磷', 'mmol/L', 'mg/dL', 3.097, 0.81, 2.19, 0.2, 5, '升高见于肾功能降低、幼龄生长期和溶血；降低见于甲状旁腺功能亢进和营养不良。', 'High in reduced kidney function, growth of the young and hemolysis; low in hyperparathyroidism and malnutrition.'),
 ('TBIL', '总胆红素', 'umol/L', 'mg/dL', 0.0585, 0, 15, 1.7, 513, '升高见于溶血、肝病和胆汁淤积。', 'High in hemolysis, liver disease and cholestasis.'),
 ('TP', '总蛋白', 'g/L', 'g/dL', 0.1, 52, 82, 20, 120, '升高见于脱水和慢性炎症；降低见于失血、肝病、蛋白丢失性肾病或肠病。', 'High in dehydration and chronic inflammation; low in blood loss, liver disease and protein-losing kidney or gut disease.'),
 ('UA', '尿酸', 'umol/L', 'mg/dL', 0.0168, 0, 60, 10, 1500, '升高见于肾功能降低、禽类和爬行类痛风及门静脉短路。', 'High in reduced kidney function, gout of birds and reptiles and portosystemic shunt.'),
 ('TRIG', '甘油三酯', 'mmol/L', 'mg/dL', 88.57, 0.1, 1.1, 0.1, 7.9, '升高见于餐后、胰腺炎、糖尿病和甲状腺功能减退。', 'High after meals and in pancreatitis, diabetes and hypothyroidism.'),
 ('CHE', '胆碱酯酶', 'U/L', 'U/L', 1, 1200, 3500, 100, 15000, '降低见于有机磷中毒和肝功能不全。', 'Low in organophosphate poisoning and liver insufficiency.'),
 ('pH', '酸碱度', '', '', 1, 7.35, 7.45, 6.5, 8, '降低提示酸中毒，升高提示碱中毒。', 'Low in acidosis, high in alkalosis.'),
 ('LPS', '脂肪酶', 'U/L', 'U/L', 1, 10, 160, 10, 6000, '升高见于胰腺炎、肾功能降低及类固醇用药。', 'High in pancreatitis, reduced kidney function and steroid treatment.'),
 ('NH3', '血氨', 'umol/L', 'ug/dL', 1.703, 0, 60, 10, 950, '升高见于门静脉短路和肝功能衰竭。', 'High in portosystemic shunt and liver failure.'),
 ('LAC', '乳酸', 'mmol/L', 'mg/dL', 9.01, 0.5, 2.5, 0.3, 15, '升高见于组织灌注不足、休克和剧烈运动。', 'High in poor tissue perfusion, shock and hard exercise.'),
 ('FRU', '果糖胺', 'umol/L', 'umol/L', 1, 177, 314, 50, 1000, '反映近两三周的平均血糖，升高见于糖尿病控制不佳。', 'Shows the mean glucose of the last two to three weeks; high in poorly controlled diabetes.'),
 ('TBA', '总胆汁酸', 'umol/L', 'umol/L', 1, 0, 10, 1, 180, '升高提示肝功能不全或门静脉短路。', 'High in liver insufficiency or portosystemic shunt.'),
 ('α-HBDH', 'α-羟丁酸脱氢酶', 'U/L', 'U/L', 1, 72, 182, 20, 1500, '升高见于心肌损伤和溶血。', 'High in heart muscle injury and hemolysis.'),
 ('CRP', 'C反应蛋白', 'mg/L', 'mg/L', 1, 0, 10, 5, 200, '急性期蛋白，升高提示炎症、感染或组织损伤。', 'Acute phase protein; high in inflammation, infection or tissue injury.'),
 ('SAA', '血清淀粉样蛋白A', 'mg/L', 'mg/L', 1, 0, 5, 5, 225, '急性期蛋白，升高提示炎症或感染。', 'Acute phase protein; high in inflammation or infection.'),
 ('AG', '阴离子间隙', 'mmol/L', 'mmol/L', 1, 12, 25, 0, 60, '升高见于乳酸酸中毒、酮症酸中毒、尿毒症和中毒。', 'High in lactic acidosis, ketoacidosis, uremia and poisoning.'),
 ('Ca*PHOS', '钙磷乘积', '', '', 12.41, 0, 5.5, 0, 100, '升高提示软组织钙化风险，多见于慢性肾病。', 'High means a risk of soft tissue calcification, mostly in chronic kidney disease.'),
 ('HCO3', '碳酸氢根', 'mmol/L', 'mmol/L', 1, 17, 24, 5, 50, '降低见于代谢性酸中毒；升高见于代谢性碱中毒。', 'Low in metabolic acidosis; high in metabolic alkalosis.'),
 ('PT', '凝血酶原时间', 's', 's', 1, 6, 12, 5, 100, '延长见于外源性凝血因子缺乏、抗凝血灭鼠药中毒、肝病和DIC。', 'Long in extrinsic factor deficiency, anticoagulant rodenticide poisoning, liver disease and DIC.'),
 ('APTT', '活化部分凝血活酶时间', 's', 's', 1, 10, 25, 10, 200, '延长见于内源性凝血因子缺乏(血友病)、抗凝血灭鼠药中毒、肝病和DIC。', 'Long in intrinsic factor deficiency (hemophilia), anticoagulant rodenticide poisoning, liver disease and DIC.'),
 ('TT', '凝血酶时间', 's', 's', 1, 8, 18, 5, 100, '延长见于纤维蛋白原减少或功能异常及肝素。', 'Long in low or faulty fibrinogen and with heparin.'),
 ('FIB', '纤维蛋白原', 'g/L', 'mg/dL', 100, 1.5, 4, 0.5, 8, '升高见于炎症；降低见于DIC和肝功能衰竭。', 'High in inflammation; low in DIC and liver failure.');

CREATE TEMP TABLE species (cn, en);
INSERT INTO species VALUES ('狗', 'Dog'), ('猫', 'Cat'), ('兔子', 'Rabbit'), ('老鼠', 'Mouse'), ('猴子', 'Monkey'), ('牛', 'Ox'),
 ('绵羊', 'Sheep'), ('山羊', 'Goat'), ('奶牛', 'Cow'), ('马', 'Horse'), ('猪', 'Pig'), ('大象', 'Elephant'), ('骆驼', 'Camel'),
 ('爱琴鸟', 'Lovebird'), ('松鼠', 'Squirrel'), ('短吻鳄', 'Alligator'), ('雪貂', 'Ferret'), ('大熊猫', 'Panda'), ('老鹰', 'Falcon');

-- 每个项目、物种、性别、年龄类型、单位一行的限值(英制值按 G2En 折算)
CREATE TEMP VIEW rows AS
 WITH s(sex) AS (VALUES ('0'), ('1'), ('2')), a(age) AS (VALUES ('0'), ('1')), u(ut) AS (VALUES (0), (1))
 SELECT i.name, i.cn AS chinese, p.cn, p.en, s.sex, a.age, u.ut, (s.sex = '0' AND a.age = '1') AS sel, i.g2en,
  CASE u.ut WHEN 0 THEN i.si ELSE i.cu END AS unit,
  printf('%g', round(i.lo * (CASE u.ut WHEN 0 THEN 1 ELSE i.g2en END), 2)) AS lo,
  printf('%g', round(i.up * (CASE u.ut WHEN 0 THEN 1 ELSE i.g2en END), 2)) AS up,
  printf('%g', round(i.llo * (CASE u.ut WHEN 0 THEN 1 ELSE i.g2en END), 2)) AS llo,
  printf('%g', round(i.lup * (CASE u.ut WHEN 0 THEN 1 ELSE i.g2en END), 2)) AS lup
 FROM items i, species p, s, a, u;

INSERT INTO t_Project SELECT name, chinese, lo, up, unit, cn, sex, ut, age, sel, g2en, llo, lup FROM rows;
INSERT INTO t_Project_En SELECT name, '', lo, up, unit, en, sex, ut, age, sel, g2en, llo, lup FROM rows;
INSERT INTO t_ProjectClinical SELECT name, cl_ch, cl_en FROM items;

-- 山羊的 LDH、CHE 同补丁 1.4.39_1(首次启动时 1.4.40_1 在它之后再拷一次本库)
UPDATE t_Project SET llimit='200',ulimit='600',llimitLine='200',ulimitLine='600' WHERE species='山羊' AND ProjectName='LDH';
UPDATE t_Project SET llimit='100',ulimit='800',llimitLine='100',ulimitLine='800' WHERE species='山羊' AND ProjectName='CHE';
UPDATE t_Project_En SET llimit='200',ulimit='600',llimitLine='200',ulimitLine='600' WHERE species='Goat' AND ProjectName='LDH';
UPDATE t_Project_En SET llimit='100',ulimit='800',llimitLine='100',ulimitLine='800' WHERE species='Goat' AND ProjectName='CHE';

DROP VIEW rows;
DROP TABLE items;
DROP TABLE species;
